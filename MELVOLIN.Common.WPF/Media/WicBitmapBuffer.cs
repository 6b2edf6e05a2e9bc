using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MELVOLIN.Common.Media
{
    /// <summary>
    /// The pixels of a bitmap as 32-bit BGRA rows.
    /// </summary>
    public class WicBitmapBuffer
    {
        public int Width { get; private set; }

        public int Height { get; private set; }

        public int Stride { get; private set; }

        public byte[] Pixels { get; private set; }

        public static WicBitmapBuffer Create(BitmapSource source)
        {
            var converted = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);
            var buffer = new WicBitmapBuffer { Width = converted.PixelWidth, Height = converted.PixelHeight, Stride = converted.PixelWidth * 4 };
            buffer.Pixels = new byte[buffer.Stride * buffer.Height];
            converted.CopyPixels(buffer.Pixels, buffer.Stride, 0);
            return buffer;
        }
    }
}
