using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MELVOLIN.Common.Extension;

namespace MELVOLIN.Common.Seruciry
{
	/// <summary>
	/// Simple passphrase encoding/decoding.
	/// Actually I use it for generating product serial code (like PS2 games since I like PS2, lol) using a single algorithm.
	/// Just like 'CRC trap' I used to do when I was making games.
	/// 
	/// <para>Usage : Encrypt.DecodeKeyString(Encrypt.EncodeKeyString(seed, values)) == values</para>
	/// </summary>
	public class Encrypt
	{
		#region Encoding / Decoding

		/// <summary>
		/// buf[0] holds the offset of the value count. After that, each field follows a skip byte
		/// whose value is its distance onward. The unused positions keep seeded random bytes, so
		/// the same seed and values give the same key.
		/// </summary>
		public static string EncodeKeyString(int seed, params string[] values)
		{
			int i, j, len;
			byte[] buf;

			int randomBufferSize = 64; // determines randomness

			List<string> valueList = new List<string>(values);

            // This hash of the values joined with '|' is appended as the last value, and
            // DecodeKeyString checks it.
            string signiture = string.Join("|", valueList).GetMD5Hash();
			valueList.Add(signiture);

			// Each value reserves (bytes + 2) * 64, which covers 4 length bytes, one skip, and up
			// to 64 per data byte. A 3-byte value gets 320 and needs at most 259.
			int bufferSize = valueList.Select(e => (Encoding.UTF8.GetByteCount(e) + 2) * randomBufferSize).Sum();
			bufferSize += 1 + randomBufferSize; // string count + random buffer count
			
			// random value generator
			Random rnd = new Random(seed);

			// Just initialize a buffer full of random
			buf = new byte[bufferSize];

			for (i = 0; i < buf.Length; i++)
			{
				buf[i] = (byte)rnd.Next(256);
			}


			// Write the position of the string count. The position is random for dampening.
			// This number is used for calculation in 'decoding' process.
			len = rnd.Next(1, randomBufferSize);

			// The offset is 1..63, so the count never overwrites this byte. The count is a single
			// byte, so more than 255 entries, signature included, would wrap.
			buf[0] = (byte)len;


			// Write the string count.
			buf[len++] = (byte)valueList.Count;


			// Write random byte(1~63) length of random byte buffer
			// This is used for dampening.
			i = rnd.Next(3, randomBufferSize);

			// Skips are 3..63: at least 1 so the next field lands past this byte, and under 64 to
			// stay within the per-entry reservation.
			buf[len] = (byte)i;
			len += i;


			foreach (string passphrase in valueList)
			{
				byte[] stringBuffer = Encoding.UTF8.GetBytes(passphrase);

				// Write 4 bytes length of the stream
				byte[] lengthBuffer = BitConverter.GetBytes(stringBuffer.Length);

				// Decoding reads this back with BitConverter, so both ends need the same byte
				// order.
				buf[len++] = lengthBuffer[0];
				buf[len++] = lengthBuffer[1];
				buf[len++] = lengthBuffer[2];
				buf[len++] = lengthBuffer[3];


				// Write random byte(1~63) length of random byte buffer
				// This is used for dampening.
				i = rnd.Next(3, randomBufferSize);

				buf[len] = (byte)i;
				len += i;


				// Write bytes with a random-length random-length buffer
				foreach (byte b in stringBuffer)
				{
					buf[len++] = b;


					// Write random length random byte buffer
					// This is used for dampening.
					i = rnd.Next(3, randomBufferSize);

					buf[len] = (byte)i;
					len += i;
				}
			}

			return Convert.ToBase64String(buf);
		}

		public static string[] DecodeKeyString(string encodedText)
		{
			List<string> keys;
			int len, strCount, i;
			byte[] encodedBytes, lengthBuffer, buf;
            string[] returnValue;
            try
            {
                encodedBytes = Convert.FromBase64String(encodedText);

                len = encodedBytes[0];
                keys = new List<string>();

                // jump over the random length buffer
                for (strCount = encodedBytes[len++], i = 0; i < strCount; i++)
                {
                    // jump over the dampening buffer
                    len += encodedBytes[len];

                    // read 4 bytes fo length
                    lengthBuffer = new byte[4] { encodedBytes[len], encodedBytes[len + 1], encodedBytes[len + 2], encodedBytes[len + 3], };

                    int length = BitConverter.ToInt32(lengthBuffer, 0);
                    len += 4;

                    using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                    {
                        for (int j = 0; j < length; j++)
                        {
                            len += encodedBytes[len];
                            stream.WriteByte(encodedBytes[len++]);
                        }

                        keys.Add(Encoding.UTF8.GetString(stream.ToArray()));
                    }
                }
            
                var splitValues = keys.Take(keys.Count -1).ToArray();

                // 무결성 체크
                string signiture = string.Join("|", splitValues).GetMD5Hash();
                // A signature mismatch, like any exception while decoding, yields an empty array.
                if (keys.Last() != signiture)
                {
                    returnValue = new string[0];

                }
                else
                {

                    returnValue = splitValues;
                }
                

            }
            catch (Exception)
            {
                returnValue =  new string[0];
            }

            return returnValue;
			
		}

		#endregion
	}
}
