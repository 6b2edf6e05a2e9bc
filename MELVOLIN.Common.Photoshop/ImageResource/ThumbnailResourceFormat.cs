using System;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Design;
using System.Security.Permissions;
using MELVOLIN.Common.Photoshop.DataType;
using MELVOLIN.Common.Photoshop.Extension;

namespace MELVOLIN.Common.Photoshop.ImageResource
{
    /// <summary>
    /// Thumbnail resource data.
    /// </summary>
    [ImageResourceData(ResourceID.ThumbnailResource4)]
    [ImageResourceData(ResourceID.ThumbnailResource5)]
    public class ThumbnailResourceFormat : ImageResource
    {
        #region Enums
        /// <summary>
        /// Values match the 32-bit format field at the start of the resource data.
        /// </summary>
        public enum Formats
        {
            kRawRGB = 0,    /* RGB bitmap */
            kJpegRGB = 1    /* JFIF compressed image */
        }
        #endregion

        #region Fields
        private Formats _format;
        private int _width;
        private int _height;
        private int _widthbytes;
        private int _totalSize;
        private int _sizeAfterCompression;
        private short _bitsPerPixel;
        private short _planes;

        private Bitmap _image;
        #endregion

        #region Properties
        /// <summary>
        /// If image is raw data, format is kRawRGB, and enabled jpeg compression,
        /// the format is kJpegRGB.
        /// </summary>
        public Formats Format
        {
            get { return _format; }
            private set { _format = value; }
        }

        /// <summary>
        /// Width of thumbnail in pixels.
        /// </summary>
        public int Width
        {
            get { return _width; }
            private set { _width = value; }
        }

        /// <summary>
        /// Height of thumbnail in pixels.
        /// </summary>
        public int Height
        {
            get { return _height; }
            private set { _height = value; }
        }

        /// <summary>
        /// Padded row bytes.
        /// </summary>
        public int Widthbytes
        {
            get { return _widthbytes; }
            private set { _widthbytes = value; }
        }

        /// <summary>
        /// Total size of raw data.
        /// </summary>
        public int TotalSize
        {
            get { return _totalSize; }
            private set { _totalSize = value; }
        }

        /// <summary>
        /// Size of data after compression.
        /// </summary>
        public int SizeAfterCompression
        {
            get { return _sizeAfterCompression; }
            private set { _sizeAfterCompression = value; }
        }

        /// <summary>
        /// Bits per pixel.
        /// </summary>
        public short BitsPerPixel
        {
            get { return _bitsPerPixel; }
            private set { _bitsPerPixel = value; }
        }

        /// <summary>
        /// Number of planes.
        /// </summary>
        public short Planes
        {
            get { return _planes; }
            private set { _planes = value; }
        }

        /// <summary>
        /// thumbnail image data.
        /// </summary>
        public Bitmap Image
        {
            get { return _image; }
            private set { _image = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Parsing runs in the constructor, so malformed data throws while the resource is being
        /// created.
        /// </summary>
        public ThumbnailResourceFormat(ImageResourceBlock block)
            : base(block)
        {
            Parse();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Parse thumbnail reousrce data
        /// </summary>
        private void Parse()
        {
            // The layout is a 28-byte big-endian header: six 32-bit values at offsets 0 to 20, two
            // 16-bit values at 24 and 26, then the image bytes. Data shorter than 28 bytes makes
            // BitConverter throw.
            var data = ResourceBlock.Data;

            // BitConverter reads host order, so each field is byte-swapped to turn the stored
            // big-endian value into its native value.
            Format = (Formats)BitConverter.ToInt32(data, 0).ConvertEndian();
            Width = BitConverter.ToInt32(data, 4).ConvertEndian();
            Height = BitConverter.ToInt32(data, 8).ConvertEndian();
            Widthbytes = BitConverter.ToInt32(data, 12).ConvertEndian();
            TotalSize = BitConverter.ToInt32(data, 16).ConvertEndian();
            SizeAfterCompression = BitConverter.ToInt32(data, 20).ConvertEndian();
            BitsPerPixel = BitConverter.ToInt16(data, 24).ConvertEndian();
            Planes = BitConverter.ToInt16(data, 26).ConvertEndian();


            // Everything after the header goes to GDI+ as an encoded image stream. Format is not
            // consulted, and an unrecognised stream makes the Bitmap constructor throw
            // ArgumentException.
            var rawData = data.Skip(28).ToArray();
           
            // A Bitmap made from a stream needs that stream open for its whole lifetime, so the
            // MemoryStream is not disposed here.
            Image = new Bitmap(new MemoryStream(rawData));
        }
        #endregion
    }
}
