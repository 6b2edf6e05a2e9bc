/*
 * Picks a bitmap decoder for the merged image data by its compression method, raw or RLE, and
 * hands it the file header for size and channel count.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using MELVOLIN.Common.Photoshop.DataType;
using MELVOLIN.Common.Photoshop.Extension;

namespace MELVOLIN.Common.Photoshop.Drawing
{
    internal class ImageDecoder
    {
        public ImageDecoder() { }

        public static Bitmap Decode(FileHeader header, ImageRawData data)
        {
            IImageDecoder decoder = new RLEImageDecoder();

            switch (data.Compression)
            {
                case CompressionMethod.Raw:
                    decoder = new RawImageDecoder(); break;
                case CompressionMethod.RLE:
                    decoder = new RLEImageDecoder(); break;
                default:
                    // Any other compression value ends here with NotSupportedException, so the
                    // decoder assigned above the switch is only a placeholder.
                    throw new NotSupportedException("Supported only raw or RLE image decoding.");
            }

            return decoder.Decode(header, data);
        }
    }
}
