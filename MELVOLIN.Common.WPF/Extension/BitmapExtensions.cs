/*
 * Moves images between encoded bytes, PNG files, WPF BitmapSource and GDI+ Bitmap. It uses PNG
 * encoding whenever a BitmapSource is turned into bytes or a Bitmap, while ToBitmapSource goes
 * through a GDI bitmap handle instead. GetBitmapFromPhotoshopDIBLayerXFormat reads an offset,
 * width and height header and builds a Bitmap from the 32-bit pixel block that the header points
 * to. LoadBitmapImage and SavePng swallow errors.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using MELVOLIN.Common.Media;

namespace MELVOLIN.Common.Extension
{
    public static class BitmapExtensions
    {
        public const string PhotoshopDIBLayerXFormat = "Photoshop DIB Layer X";

        #region Methods

        #region Static Methods

        public static BitmapSource LoadBitmapImage(byte[] bytes)
        {
            try
            {
                // Null or empty input, and any decode failure, return null.
                if (bytes == null || bytes.Length == 0)
                {
                    return null;
                }
                using (var stream = new MemoryStream(bytes))
                {
                    var source = new BitmapImage();
                    source.BeginInit();
                    // OnLoad decodes the whole image during EndInit, so the image stays usable
                    // after the using block disposes the stream.
                    source.CacheOption = BitmapCacheOption.OnLoad;
                    source.StreamSource = stream;
                    source.EndInit();
                    return source;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a <see cref="WicBitmapBuffer"/> from the <paramref name="source"/>
        /// </summary>
        public static WicBitmapBuffer GetBuffer(this BitmapSource source)
        {
            return WicBitmapBuffer.Create(source);
        }
        
        public static void SavePng(this BitmapSource source, string path)
        {
            try
            {
                // A null source, and any failure to encode or write, are ignored silently, so
                // callers cannot tell whether the file was written.
                if (source == null)
                {
                    return;
                }

                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(source));
                using (var fileStream = File.OpenWrite(path))
                {
                    encoder.Save(fileStream);
                }
            }
            catch (Exception)
            {
            }
        }

        public static BitmapSource ToBitmapSource(this Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            // GetHbitmap creates a GDI handle that the garbage collector does not track, so the
            // finally block frees it whether or not the conversion succeeds.
            var hBitmap = bitmap.GetHbitmap();
            try
            {
                // Int32Rect.Empty takes the whole bitmap, and IntPtr.Zero means no palette.
                return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }

        public static byte[] ToBytes(this BitmapSource bitmapSource)
        {
            if (bitmapSource == null)
            {
                return null;
            }

            using (var memoryStream = new MemoryStream())
            {
                // Always encodes as PNG, whatever the source's format was, so the bytes load back
                // through LoadBitmapImage.
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                encoder.Save(memoryStream);

                return memoryStream.ToArray();
            }
        }

        public static Bitmap ToBitmap(this BitmapSource bitmapSource)
        {
            Bitmap image;

            using (var byteStream = new MemoryStream())
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                encoder.Save(byteStream);

                // A bitmap read from a stream needs that stream for its lifetime, so a copy that
                // owns its pixels is returned.
                using (var decoded = new Bitmap(byteStream))
                {
                    image = new Bitmap(decoded);
                }
            }

            return image;
        }

        public static Bitmap GetBitmapFromPhotoshopDIBLayerXFormat(this MemoryStream memoryStream)
        {
            if (memoryStream == null)
            {
                return null;
            }

            // Disposing the BinaryReader also disposes the caller's MemoryStream when this method
            // returns.
            using (var binaryReader = new BinaryReader(memoryStream))
            {
                memoryStream.Seek(0, SeekOrigin.Begin);

                // Photoshop DIB header
                int dataOffset = binaryReader.ReadInt32();
                int width = binaryReader.ReadInt32();
                int height = binaryReader.ReadInt32();

                if (width <= 0 || height <= 0 ||
                    dataOffset < 0 || dataOffset > memoryStream.Length)
                {
                    return null;
                }

                // The product is computed in long so that large sizes cannot overflow; for
                // example, 1000 × 500 needs 2,000,000 bytes, which must fit between the offset and
                // the stream's end.
                long dataLength = (long)width * height * 4; // Four bytes per pixel
                if (dataLength > memoryStream.Length - dataOffset)
                {
                    return null;
                }

                memoryStream.Seek(dataOffset, SeekOrigin.Begin);

                // Read DIB bytes
                int arraySize = (int)dataLength;
                // The int cast keeps its value because the length was checked against the
                // MemoryStream, whose length fits an int.
                var bytes = new byte[arraySize];
                int totalRead = 0;
                // Read may return fewer bytes than asked, so it loops until the block is full; a
                // read of zero means the stream ended early and yields null.
                while (totalRead < arraySize)
                {
                    int read = binaryReader.Read(bytes, totalRead, arraySize - totalRead);
                    if (read <= 0)
                    {
                        return null;
                    }
                    totalRead += read;
                }

                // Rotate bytedata tops to bottom
                unsafe
                {
                    // Pinning holds the array in place while the Bitmap uses its address as pixel
                    // memory; a stride of width × 4 is already the 4-byte multiple that GDI+
                    // requires.
                    fixed (byte* pixels = bytes)
                    {
                        var intPtr = new IntPtr(pixels);
                        using (var image = new Bitmap(width, height, width * 4,
                                               PixelFormat.Format32bppArgb, intPtr))
                        {
                            // Because the Adobe Photoshop DIBv5 photo format are upside down, we need to flip in order to show correctly
                            image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                            // Rotating 180° and then mirroring horizontally together amount to a
                            // vertical flip, so bottom-up rows come out top-down.
                            image.RotateFlip(RotateFlipType.RotateNoneFlipX);

                            // The image above reads the pinned array, so a copy that owns its
                            // pixels is returned.
                            return new Bitmap(image);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Frees the GDI handle made by GetHbitmap in ToBitmapSource.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool) ]
        private static extern bool DeleteObject(IntPtr hObject);

        #endregion
        
        #endregion
    }
}
