/*
 * Chooses an encoder for a bitmap by compression method; RLE is the only method accepted, and
 * every other value throws NotSupportedException before any encoding starts.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using MELVOLIN.Common.Photoshop.DataType;
using MELVOLIN.Common.Photoshop.Extension;

namespace MELVOLIN.Common.Photoshop.Drawing
{
    internal class ImageEncoder
    {
        public ImageEncoder() { }

        public static byte[] Encode(Bitmap image, CompressionMethod method)
        {
            IImageEncoder encoder = new RLEImageEncoder();

            switch (method)
            {
                case CompressionMethod.RLE:
                    encoder = new RLEImageEncoder(); break;
                default:
                    throw new NotSupportedException("Supported only RLE image encoding.");
            }

            // The method is passed on, though the RLE encoder ignores it.
            return encoder.Encode(image, method);
        }
    }
}
