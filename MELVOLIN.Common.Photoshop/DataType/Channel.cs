/*
 * Builds and holds the per-channel image data of a layer. The internal constructor picks a byte
 * reader for the channel ID and copies one byte per pixel out of a Bitmap with readChannelData.
 * Unless Raw is requested, it then compresses the bytes row by row: the width-and-height rleEncode
 * splits them into rows, the two-argument rleEncode picks the method, and the single-argument
 * rleEncode does the run-length packing. The result is stored as a ChannelImage, which pairs the
 * compression method with the bytes. ChannelRange only pairs a source and a destination integer.
 */
using System;
using System.IO;
using System.Drawing;

using MELVOLIN.Common.Photoshop.Extension;
namespace MELVOLIN.Common.Photoshop.DataType
{
    /// <summary>
    /// Layer channel class
    /// </summary>
    public class Channel
    {
        ChannelID _ID;
        ChannelImage _Data;
        /// <summary>
        /// layer channel ctor
        /// </summary>
        /// <param name="id"></param>
        /// <param name="data"></param>
        public Channel(ChannelID id, ChannelImage data)
        {
            ID = id;
            ImageData = data;
        }
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="id"></param>
        /// <param name="image"></param>
        internal Channel(ChannelID id, Bitmap image, CompressionMethod compression = CompressionMethod.RLE)
        {
            ID = id;

            // Each reader takes a pointer to one 4-byte pixel laid out blue, green, red, alpha and
            // returns this channel's byte; IDs other than these five are rejected with
            // NotSupportedException.
            ReadByteFromBitmap channelByteReader = null;
            switch (id)
            {
                case ChannelID.blue:
                    channelByteReader = Channel.readBlueChannelByte;
                    break;
                case ChannelID.Green:
                    channelByteReader = Channel.readGreenChannelByte;
                    break;
                case ChannelID.Red:
                    channelByteReader = Channel.readRedChannelByte;
                    break;
                case ChannelID.TransparencyMask:
                    channelByteReader = Channel.readTransparencyChannelByte;
                    break;
                case ChannelID.UserLayerMask:
                    channelByteReader = Channel.readMaskChannelByte;
                    break;
                default:
                    throw new NotSupportedException();
            }
            // Yields width*height bytes, one per pixel, row after row, which is the layout the row
            // splitter in rleEncode expects.
            byte[] data = readChannelData(image, channelByteReader);
            if (compression != CompressionMethod.Raw)
            {
                data = rleEncode(data, image.Width, image.Height, compression);
            }
            // For Raw the bytes are stored unchanged; otherwise Data holds the table of row
            // lengths followed by the packed rows.
            ImageData = new ChannelImage(compression, data);
        }
        delegate byte ReadByteFromBitmap(IntPtr ptr);

        

        private static byte[] rleEncode(byte[] source, int width, int height, CompressionMethod compression)
        {
            if (compression == CompressionMethod.Raw)
            {
                return source;
            }

          
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(ms);
                 // Rows are encoded first and kept, because every row's length must be written
                 // before any row's data.
                 byte[][] encodedData = new byte[height][];
                using (MemoryStream encoded = new MemoryStream(source))
                {
                    BinaryReader sourceReader = new BinaryReader(encoded);
                    for (int i = 0; i < height; i++)
                    {
                        // Takes exactly width bytes per row, matching the one-byte-per-pixel
                        // output of readChannelData.
                        byte[] sourceLine = sourceReader.ReadBytes(width);
                        // Each packed length is cast to short and passed through
                        // EndianConverter.ConvertEndian, so a row's packed size has to fit in 16
                        // bits.
                        encodedData[i] = rleEncode(sourceLine, compression);
                        //write encoded data length
                        writer.Write(EndianConverter.ConvertEndian((short)encodedData[i].Length));
                    }
                    //write encoded data
                    for (int i = 0; i < height; i++)
                    {
                        writer.Write(encodedData[i]);
                    }
                }

                // The output is height two-byte counts followed by the rows in the same order; for
                // example, two rows packed to 3 and 5 bytes give 4 count bytes and then 8 data
                // bytes.
                return ms.ToArray();
            }
           
              
        }

        /// 
        /// read channel data
        /// 
        private static unsafe byte[] readChannelData(Bitmap source, ReadByteFromBitmap reader)
        {
            using (MemoryStream outMs = new MemoryStream())
            {

                var width = source.Width;
                var height = source.Height;

                // The bitmap is locked read-only in its own pixel format; the walk below steps the
                // pointer 4 bytes per pixel, so every reader sees 4-byte pixels.
                var data = source.LockBits(new Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadOnly, source.PixelFormat);
                BinaryWriter writer = new BinaryWriter(outMs);
                byte* p = (byte*)data.Scan0;
                for (int i = 0; i < height; i++)
                {
                    for (int j = 0; j < width; j++, p += 4)
                    {
                        var value = reader((IntPtr)p);
                        writer.Write(value);
                    }
                }

                // Unlocks before returning so the bitmap can be locked again later; the returned
                // array is taken from the stream.
                source.UnlockBits(data);
                return outMs.ToArray();
            }

        }

        /// <summary>
        /// The mask byte is 0x00 only when blue, green and red are all 0xFF (a white pixel) and
        /// 0xFF for any other colour; alpha is not looked at.
        /// </summary>
        unsafe static byte readMaskChannelByte(IntPtr ptr)
        {
            var p = (byte*)ptr;
            if (p[0] != 0xFF || p[1] != 0xFF || p[2] != 0xFF)
            {
                return 0xFF;
            }
            return 0x0;
        }
        /// <summary>
        /// Blue, green, red and alpha sit at offsets 0 to 3 of each pixel, and each of these
        /// readers returns one offset.
        /// </summary>
        unsafe static byte readBlueChannelByte(IntPtr ptr)
        {
            var p = (byte*)ptr;
            return p[0];
        }
        unsafe static byte readGreenChannelByte(IntPtr ptr)
        {
            var p = (byte*)ptr;
            return p[1];
        }
        unsafe static byte readRedChannelByte(IntPtr ptr)
        {
            var p = (byte*)ptr;
            return p[2];
        }
        unsafe static byte readTransparencyChannelByte(IntPtr ptr)
        {
            var p = (byte*)ptr;
            return p[3];
        }
        /// 
        /// get/set layer channel ID
        /// 
        public ChannelID ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        /// 
        /// get/set layer channel image data
        /// 
        public ChannelImage ImageData
        {
            get { return _Data; }
            set { _Data = value; }
        }
        /// 
        /// encode layer image data
        /// 
        private static byte[] rleEncode(byte[] source, CompressionMethod compression)
        {
            // Raw passes the row through, RLE goes to the packer, both ZIP variants raise
            // NotSupportedException, and any other value raises InvalidDataException.
            switch (compression)
            {

                case CompressionMethod.Raw:
                    return source;
                case CompressionMethod.RLE:
                    return rleEncode(source);
                case CompressionMethod.ZIPWithoutPrediction:
                    throw new NotSupportedException(Properties.Resources.UnsupportedCompressionMethod);
                case CompressionMethod.ZIPWithPrediction:
                    throw new NotSupportedException(Properties.Resources.UnsupportedCompressionMethod);
                default:
                    throw new InvalidDataException(Properties.Resources.NotSupportedCompressionMethod);
            }
        }
        /// <summary>
        /// Packs one row in a PackBits-style scheme: a header n from 0 to 127 is followed by n+1
        /// literal bytes, and a header whose signed value is -1 to -127 is followed by one byte to
        /// repeat 1-n times. Empty input gives empty output, and a single byte gives 0x00 followed
        /// by that byte.
        /// </summary>
        private static byte[] rleEncode(byte[] source)
        {
            using (MemoryStream outMs = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(outMs);
                int encodedSrcIdx = 0;

                // The loop runs while at least three bytes remain; the last one or two bytes are
                // handled after it.
                while (encodedSrcIdx + 2 < source.Length)
                {
                    //Calculate same number of data.
                    int sameDataLen = 0;
                    // A run starts only when three bytes in a row are equal, and each step extends
                    // it by one; the cap of 126 keeps a run at no more than 128 bytes.
                    while (sameDataLen < 126 && encodedSrcIdx + 2 < source.Length && source[encodedSrcIdx] == source[encodedSrcIdx + 1] && source[encodedSrcIdx + 1] == source[encodedSrcIdx + 2])
                    {
                        sameDataLen++;
                        encodedSrcIdx++;
                    }
                    if (sameDataLen > 0)
                    {
                        // The counter lags the run by two, so both the index and the length are
                        // moved past the last two equal bytes.
                        encodedSrcIdx += 2;
                        sameDataLen += 2;
                        //Write end of the same number of data.
                        byte sameMarker = (byte)(sameDataLen - 2 ^ 0xFF);
                        // The marker is (length-2) XOR 0xFF, because subtraction binds tighter
                        // than XOR. For a run of 4 bytes this is 2^0xFF = 0xFD, which is -3 as a
                        // signed byte and means 1-(-3) = 4 copies; a 128-byte run gives 0x81.
                        writer.Write(sameMarker);
                        // source[encodedSrcIdx-1] is the last byte of the run and equals every
                        // byte in it.
                        writer.Write(source[encodedSrcIdx - 1]);
                    }
                    else
                    {

                        //Calculate different number of data.
                        var df = new byte[127];
                        int difDataLen = 0;
                        // Literals are collected until three equal bytes begin or fewer than three
                        // bytes remain, with at most 126 per packet. This branch runs only when no
                        // run can start, so at least one byte is always taken.
                        while (difDataLen < 126 && encodedSrcIdx + 2 < source.Length && (source[encodedSrcIdx] != source[encodedSrcIdx + 1] || source[encodedSrcIdx + 1] != source[encodedSrcIdx + 2]))
                        {
                            df[difDataLen++] = source[encodedSrcIdx++];
                        }
                        //Write the different data.
                        if (difDataLen > 0)
                        {
                            // The header is the count minus one, so 3 literal bytes are written as
                            // 0x02 followed by the bytes.
                            writer.Write((byte)(difDataLen - 1));
                            writer.Write(df, 0, difDataLen);
                        }
                    }
                }
                // At most two bytes are left here, because the loop stops once encodedSrcIdx+2
                // reaches the length; two bytes are written as a literal pair with header 0x01,
                // and one byte is written with header 0x00.
                if (encodedSrcIdx <= source.Length - 2)
                {
                    //Write the same number of data last two data.
                    writer.Write((byte)0x01);
                    writer.Write(source[encodedSrcIdx++]);
                    writer.Write(source[encodedSrcIdx]);
                }
                else if (encodedSrcIdx == source.Length - 1)
                {
                    //Write the last single data.
                    writer.Write((byte)0x00);
                    writer.Write(source[encodedSrcIdx]);
                }
                return outMs.ToArray();
            }
        }
    }
    /// 
    /// Layer channel image data class
    /// 
    public class ChannelImage
    {

        private CompressionMethod _Compress;
        private byte[] _Data;
        /// 
        /// ctor
        /// 
        public ChannelImage(CompressionMethod compression, byte[] data)
        {
            // Compression can be set only through this constructor, while Data can be replaced
            // later through its setter.
            setCompress(compression);
            Data = data;
        }
        /// 
        /// set compression
        /// 
        private void setCompress(CompressionMethod compression)
        {
            _Compress = compression;
        }

        /// 
        /// get compression
        /// 
        public CompressionMethod Compression
        {
            get { return _Compress; }
        }
        /// 
        /// get /set data
        /// 
        public byte[] Data
        {
            get { return _Data; }
            set { _Data = value; }
        }
    }
    /// 
    /// Channel change range class
    /// 
    public class ChannelRange
    {
        private int _sRange;
        private int _dRange;
        /// 
        /// ctor
        /// 
        public ChannelRange(int sourceRange, int destRange)
        {
            // Both values are stored as given, with no range checks.
            SourceRange = sourceRange;
            DestRange = destRange;
        }
        /// 
        /// get/set source range
        /// 
        public int SourceRange
        {
            get { return _sRange; }
            set { _sRange = value; }
        }
        /// 
        ///  get/set destnation range
        /// 
        public int DestRange
        {
            get { return _dRange; }
            set { _dRange = value; }
        }
    }
}
