/*
 * Encodes a bitmap as PackBits-style RLE channel data, read as 32-bit ARGB and split into red,
 * green, blue, then alpha rows that EncodeLine compresses. The result is a table of big-endian
 * two-byte compressed lengths, one per row per channel, followed by all compressed rows in the
 * same order: the layout RLEImageDecoder reads back.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

using MELVOLIN.Common.Photoshop.DataType;
using MELVOLIN.Common.Photoshop.Extension;

namespace MELVOLIN.Common.Photoshop.Drawing
{
    public class RLEImageEncoder : IImageEncoder
    {
        public RLEImageEncoder() { }

        public byte[] Encode(Bitmap image, CompressionMethod method)
        {
            return Encode(image);
        }

        public static unsafe byte[] Encode(Bitmap image)
        {
            int idx;
            BGRA* dataScan;

            using (var ms = new MemoryStream())
            {
                var data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                var writer = new BinaryWriter(ms);

                // The count table takes 4 channels × Height rows × 2 bytes, so 10 rows need 80
                // bytes.
                var bytes = new byte[image.Height * 4 * 2];

                dataScan = (BGRA*)data.Scan0;

                idx = 0;

                // Each of the four passes restarts at Scan0 and reads every pixel, taking one
                // field. The passes differ only in that field, and their order fixes the channel
                // order of the output.
                for (int j = 0; j < image.Height; j++)
                {
                    var line = new byte[image.Width];

                    for (int i = 0; i < image.Width; i++)
                    {
                        line[i] = dataScan->Red;

                        ++dataScan;
                    }

                    var encodeLine = EncodeLine(line);
                    // ConvertEndian swaps the short's bytes, so on a little-endian machine
                    // GetBytes yields the length high byte first.
                    var lineByte = BitConverter.GetBytes(((short)encodeLine.Length).ConvertEndian());

                    bytes[idx++] = lineByte[0];
                    bytes[idx++] = lineByte[1];

                    writer.Write(encodeLine);
                }

                dataScan = (BGRA*)data.Scan0;

                for (int j = 0; j < image.Height; j++)
                {
                    var line = new byte[image.Width];

                    for (int i = 0; i < image.Width; i++)
                    {
                        line[i] = dataScan->Green;

                        ++dataScan;
                    }

                    var encodeLine = EncodeLine(line);
                    var lineByte = BitConverter.GetBytes(((short)encodeLine.Length).ConvertEndian());

                    bytes[idx++] = lineByte[0];
                    bytes[idx++] = lineByte[1];

                    writer.Write(encodeLine);
                }

                dataScan = (BGRA*)data.Scan0;

                for (int j = 0; j < image.Height; j++)
                {
                    var line = new byte[image.Width];

                    for (int i = 0; i < image.Width; i++)
                    {
                        line[i] = dataScan->Blue;

                        ++dataScan;
                    }

                    var encodeLine = EncodeLine(line);
                    var lineByte = BitConverter.GetBytes(((short)encodeLine.Length).ConvertEndian());

                    bytes[idx++] = lineByte[0];
                    bytes[idx++] = lineByte[1];

                    writer.Write(encodeLine);
                }


                dataScan = (BGRA*)data.Scan0;

                for (int j = 0; j < image.Height; j++)
                {
                    var line = new byte[image.Width];

                    for (int i = 0; i < image.Width; i++)
                    {
                        line[i] = dataScan->Alpha;

                        ++dataScan;
                    }

                    var encodeLine = EncodeLine(line);
                    var lineByte = BitConverter.GetBytes(((short)encodeLine.Length).ConvertEndian());

                    bytes[idx++] = lineByte[0];
                    bytes[idx++] = lineByte[1];

                    writer.Write(encodeLine);
                }

                // The count table must come first, but its values are only known after every row
                // is encoded, so the rows go to a separate stream and are joined here.
                using (var final = new MemoryStream())
                {
                    var fw = new BinaryWriter(final);

                    fw.Write(bytes);
                    fw.Write(ms.ToArray());

                    image.UnlockBits(data);

                    return final.ToArray();
                }
            }
        }

        /// <summary>
        /// Compresses one row. Runs of three or more equal bytes become repeat packets, other bytes
        /// are gathered into literal packets, and the last one or two bytes that cannot start a run
        /// end up as a final literal.
        /// </summary>
        private static byte[] EncodeLine(byte[] data)
        {
            int i;

            using (var ms = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(ms);

                i = 0;
                while (i + 2 < data.Length)
                {
                    var sameCount = 0;

                    // Counts how many consecutive positions start an equal triple, capped at 126;
                    // a count of n means a run of n + 2 bytes.
                    for (; sameCount < 126 && i + 2 < data.Length && data[i] == data[i + 1] && data[i + 1] == data[i + 2]; sameCount++, i++) ;

                    if (sameCount > 0)
                    {
                        i += 2;
                        sameCount += 2;

                        // The header is n ^ 0xff, which the decoder reads back as (header ^ 0xff)
                        // + 2 = n + 2 copies. For the row 5,5,5,5,9, n is 2, the run is 4 bytes
                        // and the header is 0xFD.
                        var length = (byte)((sameCount - 2) ^ 0xff);
                        writer.Write(length);
                        writer.Write(data[i - 1]);
                    }
                    else
                    {
                        var diffData = new byte[127];
                        var diffLength = 0;

                        // Takes bytes until one starts an equal triple or 126 are held; the header
                        // diffLength - 1 tells the decoder to read diffLength bytes.
                        while (diffLength < 126 && i + 2 < data.Length && !(data[i] == data[i + 1] && data[i + 1] == data[i + 2]))
                        {
                            diffData[diffLength++] = data[i++];
                        }

                        if (diffLength > 0)
                        {
                            writer.Write((byte)(diffLength - 1));
                            writer.Write(diffData, 0, diffLength);
                        }
                    }
                }

                // The loop leaves fewer than three bytes from i. Two give a literal with header 1,
                // one gives header 0, and none writes nothing; in the row 5,5,5,5,9 the 9 is
                // written as 0x00 then 9.
                if (i <= data.Length - 2)
                {
                    writer.Write((byte)0x01);
                    writer.Write(data[i++]);
                    writer.Write(data[i]);
                }
                else if (i == data.Length - 1)
                {
                    writer.Write((byte)0x00);
                    writer.Write(data[i]);
                }

                return ms.ToArray();
            }
        }
    }
}
