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

            var bufferSize = (long)Math.Abs(bitmapData.Stride) * header.Height;
            var length = (int)Math.Min((long)data.Data.Length, bufferSize);

            Marshal.Copy(data.Data, 0, bitmapData.Scan0, length);

            image.UnlockBits(bitmapData);

            return image;
        }
    }
}
