/*
 * Holds a compression method and the image bytes encoded with it; Create encodes a bitmap, RLE by
 * default.
 */
using MELVOLIN.Common.Photoshop.Drawing;


namespace MELVOLIN.Common.Photoshop.DataType
{
    public class ImageRawData
    {
        public ImageRawData(CompressionMethod method, byte[] data)
        {
            this.Compression = method;
            this.Data = data;
        }

        public CompressionMethod Compression;

        public byte[] Data;

        public static ImageRawData Create(System.Drawing.Bitmap image, CompressionMethod method = CompressionMethod.RLE)
        {
            // The bitmap is disposed after encoding, so callers must not use it after Create
            // returns.
            using (image)
            {
                return new ImageRawData(method, image.Encode(method));
            }
        }
    }
}
