/*
 * Decodes uncompressed three-channel image data, one byte per sample, into a 24-bit RGB bitmap;
 * any other channel count throws NotImplementedException.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using MELVOLIN.Common.Photoshop.DataType;
using MELVOLIN.Common.Photoshop.Extension;

namespace MELVOLIN.Common.Photoshop.Drawing
{
    internal class RawImageDecoder : IImageDecoder
    {
        public RawImageDecoder() { }

        public Bitmap Decode(FileHeader header, ImageRawData data)
        {
            if (header.ChannelCount != 3)
            {
                throw new NotImplementedException("Supported only 3 channel raw image decoding.");
            }

            var image = new Bitmap(header.Width, header.Height, PixelFormat.Format24bppRgb);
            var bitmapData = image.LockBits(new Rectangle(0, 0, header.Width, header.Height),
                ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);

            // The data holds whole planes, red, then green, then blue; each bitmap row is
            // interleaved as blue, green, red and copied at its stride.
            var plane = header.Width * header.Height;
            // One buffer is reused for every row. Copying it at Stride offsets skips the padding
            // GDI+ adds to round each row up to four bytes, so width 3 gives 9 data bytes in a
            // 12-byte row.
            var row = new byte[header.Width * 3];
            for (int y = 0; y < header.Height; y++)
            {
                for (int x = 0; x < header.Width; x++)
                {
                    // This is the pixel's index within each plane. With width 3 and height 2 the
                    // plane size is 6, so pixel (1,1) has index 4 and takes red, green and blue
                    // from offsets 4, 10 and 16.
                    int i = y * header.Width + x;
                    row[x * 3] = data.Data[2 * plane + i];
                    row[x * 3 + 1] = data.Data[plane + i];
                    row[x * 3 + 2] = data.Data[i];
                }
                Marshal.Copy(row, 0, IntPtr.Add(bitmapData.Scan0, y * bitmapData.Stride), row.Length);
            }

            image.UnlockBits(bitmapData);

            return image;
        }
    }
}
