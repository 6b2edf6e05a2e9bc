/*
 * Decodes RLE-compressed merged image data into a 32-bit ARGB bitmap. Decode skips the row
 * byte-count table, and ReadBytes unpacks every channel into one byte plane per channel. Decode
 * then packs the planes into pixels: three channels as opaque RGB, four or more as RGB with alpha
 * from the fourth, and one or two as gray with optional alpha.
 */
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using MELVOLIN.Common.Photoshop.DataType;
using MELVOLIN.Common.Photoshop.Extension;

namespace MELVOLIN.Common.Photoshop.Drawing
{
    internal class RLEImageDecoder : IImageDecoder
    {
        public RLEImageDecoder() { }

        public unsafe Bitmap Decode(FileHeader header, ImageRawData data)
        {
            byte[,] datas;

            int i, x;

            var width = header.Width;
            var height = header.Height;
            var totalPixel = width * height;
            // The count table holds a two-byte length per row per channel, and ReadBytes works
            // from the run data alone, so the table is skipped: 100 rows and 3 channels give an
            // offset of 600.
            var startOffset = (header.Height * header.ChannelCount * 2);

            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);

            using (var reader = new BinaryReader(new MemoryStream(data.Data)))
            {
                reader.BaseStream.Seek(startOffset, SeekOrigin.Begin);

                datas = this.ReadBytes(reader, header);

                var bitmapData = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                if (header.ChannelCount == 3)
                {
                    // At 32 bits per pixel each row is width × 4 bytes with no padding, so one
                    // pointer can walk all pixels in order. Each int is stored little-endian as
                    // blue, green, red, alpha bytes.
                    int* scan0 = (int*)bitmapData.Scan0;

                    for (i = 0; i < totalPixel; i++)
                    {
                        var pixel =
                            0xff << 24
                            | datas[0, i] << 16
                            | datas[1, i] << 8
                            | datas[2, i];

                        *scan0 = pixel;

                        scan0++;
                    }
                }
                else if (header.ChannelCount >= 4)
                {
                    int* scan0 = (int*)bitmapData.Scan0;

                    for (x = 0; x < totalPixel; x++)
                    {
                        var pixel =
                            datas[3, x] << 24
                            | datas[0, x] << 16
                            | datas[1, x] << 8
                            | datas[2, x];

                        *scan0 = pixel;

                        scan0++;
                    }
                }
                else if (header.ChannelCount >= 1)
                {
                    // Grayscale: the one colour channel gives red, green and blue alike, and a
                    // second channel is the alpha.
                    int* scan0 = (int*)bitmapData.Scan0;

                    for (x = 0; x < totalPixel; x++)
                    {
                        var gray = datas[0, x];
                        *scan0 = (header.ChannelCount == 2 ? datas[1, x] : 0xff) << 24 | gray << 16 | gray << 8 | gray;

                        scan0++;
                    }
                }

                bitmap.UnlockBits(bitmapData);
            }

            return bitmap;
        }

        /// <summary>
        /// Reads the channels one after another, each as a series of PackBits-style packets until
        /// width × height bytes are filled. The planes go red, green, blue, then alpha, as Decode
        /// expects.
        /// </summary>
        private byte[,] ReadBytes(BinaryReader reader, FileHeader header)
        {
            int i, j, cnt;

            byte[,] datas = new byte[header.ChannelCount, header.Width * header.Height * header.Depth / 8];

            int k;

            int total = header.Width * header.Height;

            for (j = 0; j < header.ChannelCount; j++)
            {
                i = 0;

                while (i < total)
                {
                    cnt = reader.ReadByte();

                    // A count above 128 is a repeat of (cnt ^ 0xff) + 2 copies of the next byte,
                    // so 0xFD gives 4 copies. A count below 128 means cnt + 1 literal bytes
                    // follow, and exactly 128 reads nothing more.
                    if (cnt > 128)
                    {
                        byte b = reader.ReadByte();

                        for (k = 0; k < (cnt ^ 0xff) + 2; k++)
                        {
                            datas[j, i] = b;

                            i++;
                        }
                    }
                    else if (cnt < 128)
                    {
                        for (k = 0; k < cnt + 1; k++)
                        {
                            datas[j, i] = reader.ReadByte();

                            i++;
                        }
                    }
                }
            }

            return datas;
        }
    }
}
