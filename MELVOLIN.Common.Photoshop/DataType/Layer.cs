/*
 * Models one layer of a Photoshop document: its bounds, blending settings, channels and
 * additional-info entries. It converts between the channel data and a 32-bit ARGB Bitmap. The full
 * name, ID and section type live in additional-info entries looked up by key, so they read a
 * default when the entry is absent and ignore writes. GetImage decodes each channel through
 * DecodeImageData and DecodeRLE and combines the pixels with the user mask, while SetImage
 * rebuilds the channels from a bitmap. Parent and child links form a tree walked by ActualVisible
 * and GetDescendants. Equality compares IDs, effective visibility, a digest of the additional-info
 * data and a cached digest of the cropped pixels.
 */
namespace MELVOLIN.Common.Photoshop.DataType {
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using MELVOLIN.Common.Photoshop.Additional;

    public class Layer : IDisposable {
        /// <summary>
        /// Cache for GetFastHash. It is set only after a non-empty digest is computed, so a layer
        /// with no opaque pixels is rendered again on every call.
        /// </summary>
        bool initFastHash = false;
        string fastHashString = string.Empty;
        string mName;
        /// <summary>
        /// Bounds in document coordinates, with Right and Bottom exclusive, since Width is Right
        /// minus Left.
        /// </summary>
        int mTop;
        int mLeft;
        int mBottom;
        int mRight;
        List<Channel> mChannels;

        /// <summary>
        /// Assigns mName directly instead of going through Name, because AdditionalInfos is still
        /// null at this point and the FullName setter would query it. The channel and range lists
        /// are kept as given.
        /// </summary>
        internal Layer(int top, int left, int bottom, int right, string blendModeKey, byte opacity, Clipping clip, byte flags, byte filter, LayerBlendingRangesData blendingRange, string name, LayerMaskAdjustmentLayerData mask, List<Channel> channels, List<ChannelRange> channelRanges) {
            this.Top = top;
            this.Left = left;
            this.Bottom = bottom;
            this.Right = right;

            this.BlendModeKey = blendModeKey;
            this.Opacity = opacity;
            this.Clipping = clip;

            this.Flags = flags;
            this.Filter = filter;
            this.BlendingRange = blendingRange;
            this.mName = name;

            this.Mask = mask;
            this.Channels = channels;

            this.AdditionalInfos = new List<IAdditionalInfo>();
            this.ChildLayers = new List<Layer>();
            this.ChannelRanges = channelRanges;
        }

        public Layer(string name) {
            this.AdditionalInfos = new List<IAdditionalInfo>();
            // The empty "luni" entry must exist before Name is assigned below, so that the Name
            // setter's write to FullName has an entry to store the untruncated name in.
            this.AdditionalInfos.Add(new UnicodeLayerName(new byte[0]));

            // Zero-sized bounds make HasImage false until SetImage gives the layer an area.
            this.Top = this.Left = this.Bottom = this.Right = 0;

            this.BlendModeKey = "norm";
            this.Opacity = 255;
            this.Clipping = Clipping.Base;

            // Bit 0x02 is clear in this value, so a new layer starts visible.
            this.Flags = 8;
            this.Filter = 0;
            this.BlendingRange = new LayerBlendingRangesData(ushort.MaxValue, ushort.MaxValue);

            this.Name = name;
            this.Mask = new LayerMaskAdjustmentLayerData();

            this.ChildLayers = new List<Layer>();
            this.Channels = new List<Channel>();
            // Four placeholder channels with empty RLE data, each matched by one full-range entry
            // in ChannelRanges below.
            this.Channels.Add(new Channel(ChannelID.Red, new ChannelImage(CompressionMethod.RLE, new byte[0])));
            this.Channels.Add(new Channel(ChannelID.Green, new ChannelImage(CompressionMethod.RLE, new byte[0])));
            this.Channels.Add(new Channel(ChannelID.blue, new ChannelImage(CompressionMethod.RLE, new byte[0])));
            this.Channels.Add(new Channel(ChannelID.TransparencyMask, new ChannelImage(CompressionMethod.RLE, new byte[0])));

            this.ChannelRanges = new List<ChannelRange>();
            this.ChannelRanges.Add(new ChannelRange(ushort.MaxValue, ushort.MaxValue));
            this.ChannelRanges.Add(new ChannelRange(ushort.MaxValue, ushort.MaxValue));
            this.ChannelRanges.Add(new ChannelRange(ushort.MaxValue, ushort.MaxValue));
            this.ChannelRanges.Add(new ChannelRange(ushort.MaxValue, ushort.MaxValue));
        }

        public Layer(string name, Bitmap image, CompressionMethod method = CompressionMethod.RLE) :
            this(name) {
                // SetImage sizes the bounds from the bitmap starting at origin 0,0.
                this.SetImage(image, method);
        }

        public Layer(string name, int x, int y, Bitmap image, CompressionMethod method = CompressionMethod.RLE) :
            this(name) {
                this.SetImage(image, method);
                // The bounds are set after SetImage has sized them. For example, x = 5 with a
                // 20-pixel-wide image gives Left 5 and Right 25.
                this.Left = x;
                this.Right = this.Left + image.Width;
                this.Top = y;
                this.Bottom = this.Top + image.Height;
        }

        #region Properties

        internal int Top {
            get { return this.mTop; }
            set { this.mTop = value; }
        }

        internal int Left {
            get { return this.mLeft; }
            set { this.mLeft = value; }
        }

        internal int Bottom {
            get { return this.mBottom; }
            set { this.mBottom = value; }
        }

        internal int Right {
            get { return this.mRight; }
            set { this.mRight = value; }
        }

        public int Width {
            get { return this.Right - this.Left; }
        }

        public int Height {
            get { return this.Bottom - this.Top; }
        }

        /// <summary>
        /// Shifts Right by the same amount as Left, so Width is kept. For example, with Left 10 and
        /// Right 30, setting X to 15 gives Right 35.
        /// </summary>
        public virtual int X {
            get { return this.Left; }
            set {
                this.Right += value - this.Left;
                this.Left = value;
            }
        }

        /// <summary>
        /// Moves the layer vertically the same way X does, keeping Height.
        /// </summary>
        public virtual int Y {
            get { return this.Top; }
            set {
                this.Bottom += value - this.Top;
                this.Top = value;
            }
        }

        public List<Channel> Channels {
            get { return this.mChannels; }
            protected set { this.mChannels = value; }
        }

        public List<ChannelRange> ChannelRanges { get; set; }
        public string BlendModeKey { get; set; }
        public byte Opacity { get; set; }
        public Clipping Clipping { get; set; }
        public byte Flags { get; set; }
        public byte Filter { get; set; }
        public int LengthOfExtra { get; set; }

        public LayerMaskAdjustmentLayerData Mask { get; set; }
        public LayerBlendingRangesData BlendingRange { get; set; }

        /// <summary>
        /// Name holds at most 31 characters, while the setter first passes the whole value to
        /// FullName. A 40-character name leaves Name with its first 31 characters, and FullName
        /// returns all 40 when a "luni" entry exists.
        /// </summary>
        public string Name {
            get { return this.mName; }
            set {
                this.FullName = value;
                this.mName = value.Length > 31 ? value.Substring(0, 31) : value;
            }
        }

        /// <summary>
        /// Without a "luni" entry, the getter falls back to the truncated Name and the setter does
        /// nothing.
        /// </summary>
        public string FullName {
            get {
                var name = this.AdditionalInfos.FirstOrDefault(n => n.Key == "luni");
                if (name != null) {
                    return (name as UnicodeLayerName).Name;
                }
                return this.Name;
            }
            set {
                var name = this.AdditionalInfos.FirstOrDefault(n => n.Key == "luni");
                if (name != null) {
                    (name as UnicodeLayerName).Name = value;
                }
            }
        }

        public List<IAdditionalInfo> AdditionalInfos { get; set; }

        public bool HasImage {
            get { return this.Width != 0 && this.Height != 0; }
        }

        /// <summary>
        /// Returns -1 when there is no "lyid" entry, and the setter is then ignored.
        /// </summary>
        public int ID {
            get {
                var id = this.AdditionalInfos.FirstOrDefault(n => n.Key == "lyid");
                if (id != null) {
                    return (id as LayerID).ID;
                }
                return -1;
            }
            set {
                var id = this.AdditionalInfos.FirstOrDefault(n => n.Key == "lyid");
                if (id != null) {
                    (id as LayerID).ID = value;
                }
            }
        }

        /// <summary>
        /// Reads Normal when there is no "lsct" entry, and the setter is then ignored.
        /// </summary>
        public LayerType Type {
            get {
                var type = this.AdditionalInfos.FirstOrDefault(n => n.Key == "lsct");
                if (type != null) {
                    return (type as SectionDividerSetting).Type;
                }
                return LayerType.Normal;
            }
            set {
                var type = this.AdditionalInfos.FirstOrDefault(n => n.Key == "lsct");
                if (type != null) {
                    (type as SectionDividerSetting).Type = value;
                }
            }
        }

        public bool Visible {
            // A set 0x02 bit means hidden. The setter changes only that bit and leaves the other
            // flags intact.
            get => (this.Flags & 0x02) == 0;
            set {
                if (value) {
                    this.Flags &= unchecked((byte)(~0x02));
                } else {
                    this.Flags |= 0x02;
                }
            }
        }

        public bool ActualVisible {
            get {
                // Walks up through ParentLayer, so any hidden ancestor also hides this layer.
                for (Layer layer = this; layer != null; layer = layer.ParentLayer) {
                    if (!layer.Visible) {
                        return false;
                    }
                }
                return true;
            }
        }

        public List<Layer> ChildLayers { get; set; }
        public Layer ParentLayer { get; set; }

        public bool IsGroupLayer {
            get {
                var type = this.AdditionalInfos.FirstOrDefault(n => n.Key == "lsct");
                if (type != null) {
                    var t = (type as SectionDividerSetting).Type;
                    // Three section types count as a group, including the bounding section marker
                    // as well as open and closed folders.
                    return t == LayerType.BoundingSection || t == LayerType.ClosedFolder || t == LayerType.OpenFolder;
                }
                return false;
            }
        }

        public bool IsTextLayer {
            get {
                // A "TySh" entry marks a text layer.
                var find = this.AdditionalInfos.Exists(n => n.Key == "TySh");
                return find;
            }
        }
        #endregion Properties

        /// <summary>
        /// Yields in post-order: each child's whole subtree comes before the child itself, and this
        /// layer is not included.
        /// </summary>
        public IEnumerable<Layer> GetDescendants() {
            foreach (var child in this.ChildLayers) {
                foreach (var descendant in child.GetDescendants()) {
                    yield return descendant;
                }
                yield return child;
            }
        }

        #region Public methods

        /// <summary>
        /// Returns null when the layer has no area. Otherwise the caller owns the new bitmap and is
        /// responsible for disposing it.
        /// </summary>
        public virtual Bitmap GetImage() {
            if (this.HasImage == false) {
                return null;
            }

            byte[] alpha = null;
            byte[] red = null;
            byte[] green = null;
            byte[] blue = null;
            byte[] mask = null;

            int width = this.Width;
            int height = this.Height;
            // The user mask has bounds of its own; every other channel has the layer's.
            int maskWidth = this.Mask.BitmapRight - this.Mask.BitmapLeft;
            int maskHeight = this.Mask.BitmapBottom - this.Mask.BitmapTop;

            // Channels with other IDs are ignored. If an ID appears twice, the later channel wins.
            foreach (var channel in this.Channels) {
                switch (channel.ID) {
                case ChannelID.Red:
                    red = DecodeImageData(channel.ImageData, width, height);
                    break;
                case ChannelID.Green:
                    green = DecodeImageData(channel.ImageData, width, height);
                    break;
                case ChannelID.blue:
                    blue = DecodeImageData(channel.ImageData, width, height);
                    break;
                case ChannelID.TransparencyMask:
                    alpha = DecodeImageData(channel.ImageData, width, height);
                    break;
                case ChannelID.UserLayerMask:
                    mask = DecodeImageData(channel.ImageData, maskWidth, maskHeight);
                    break;
                }
            }

            var image = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            unsafe {
                // Each pixel is written as one int laid out as ARGB, which is the layout
                // Format32bppArgb uses.
                int* color = (int*)data.Scan0;
                for (int i = 0; i < width * height; i++, color++) {
                    // A zero mask pixel forces full transparency whatever the transparency channel
                    // says; outside its bounds the mask has its default colour. A missing
                    // transparency channel means opaque, and a missing colour channel reads as 255.
                    int maskX = this.Left + i % width - this.Mask.BitmapLeft;
                    // Converts the pixel's layer coordinates into mask coordinates.
                    int maskY = this.Top + i / width - this.Mask.BitmapTop;
                    // For example, with Left 10, width 5 and Mask.BitmapLeft 12, pixel i = 0 gives
                    // maskX = -2, which is out of bounds, so DefaultColor is used.
                    byte maskValue = mask == null ? (byte)255 : maskX >= 0 && maskY >= 0 && maskX < maskWidth && maskY < maskHeight ? mask[maskY * maskWidth + maskX] : this.Mask.DefaultColor;
                    // Only a mask value of exactly zero has an effect: partial mask values do not
                    // scale the alpha.
                    int a = maskValue == 0 ? 0 : (alpha != null ? alpha[i] : (byte)255);
                    int r = red != null ? red[i] : (byte)255;
                    int g = green != null ? green[i] : (byte)255;
                    int b = blue != null ? blue[i] : (byte)255;
                    *color = (a << 24) | (r << 16) | (g << 8) | b;
                }
            }
            image.UnlockBits(data);
            return image;
        }

        /// <summary>
        /// Bitmaps not already in 32-bit ARGB are first redrawn into a converted copy, so that each
        /// channel is built from the same pixel layout.
        /// </summary>
        protected void SetImage(Bitmap bitmap, CompressionMethod method = CompressionMethod.RLE) {
            Bitmap newBitmap = null;
            if (bitmap.PixelFormat != PixelFormat.Format32bppArgb) {
                newBitmap = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppArgb);
                using (Graphics g = Graphics.FromImage(newBitmap)) {
                    g.DrawImage(bitmap, new RectangleF(0, 0, bitmap.Width, bitmap.Height));
                }
                bitmap = newBitmap;
            }

            // The existing channels are replaced, transparency first and then red, green and blue.
            this.Channels.Clear();
            this.Channels.Add(new Channel(ChannelID.TransparencyMask, bitmap, method));
            this.Channels.Add(new Channel(ChannelID.Red, bitmap, method));
            this.Channels.Add(new Channel(ChannelID.Green, bitmap, method));
            this.Channels.Add(new Channel(ChannelID.blue, bitmap, method));

            // Left and Top are kept, and only the far edges follow the bitmap's size.
            this.Right = this.Left + bitmap.Width;
            this.Bottom = this.Top + bitmap.Height;

            // The converted copy is released once its channels are taken.
            if (newBitmap != null)
                newBitmap.Dispose();
        }
        #endregion Pnblic methods

        #region Private methods

        private static byte[] DecodeImageData(ChannelImage image, int width, int height) {
            // Rejects negative sizes and sizes whose pixel count does not fit in an int, before
            // any buffer is allocated.
            if (width < 0 || height < 0 || (long)width * height > int.MaxValue) {
                throw new InvalidDataException("Invalid image dimensions");
            }
            switch (image.Compression) {
            case CompressionMethod.Raw:
                if (image.Data == null || image.Data.Length < width * height) {
                    throw new InvalidDataException("Image data is shorter than the image dimensions");
                }
                // Returns the stored array itself. If it is longer than width times height,
                // GetImage never reads the extra bytes.
                return image.Data;
            case CompressionMethod.RLE:
                return DecodeRLE(image.Data, width, height);
            default:
                // The ZIP cases below get their own NotSupportedException. The order of cases does
                // not matter in a C# switch.
                throw new InvalidDataException("Unknown image compression");
            case CompressionMethod.ZIPWithoutPrediction:
            case CompressionMethod.ZIPWithPrediction:
                throw new NotSupportedException("Unsupported image compression: " + image.Compression);
            }
        }

        /// <summary>
        /// Skips a row table of two bytes per row, then decodes the rest as one continuous PackBits
        /// stream without row boundaries. For example, height 3 skips the first 6 bytes.
        /// </summary>
        private static byte[] DecodeRLE(byte[] data, int width, int height) {
            int index;
            byte[] channel;

            int rows = height * 2;
            // Any pixels the stream never reaches stay 0.
            channel = new byte[width * height];

            if (data == null || data.Length < rows) {
                throw new InvalidDataException("RLE data is shorter than its row table");
            }

            using (BinaryReader reader = new BinaryReader(new MemoryStream(data, rows, data.Length - rows))) {
                index = 0;
                while (reader.BaseStream.Position < reader.BaseStream.Length) {
                    int length = reader.ReadByte();
                    // A header of 128 or more repeats the next byte (header XOR 0xFF) + 2 times.
                    // For example, 0xFE gives 1 + 2 = 3 copies, and 0x81 gives 126 + 2 = 128
                    // copies.
                    if (length >= 128) {
                        byte value = (byte)reader.ReadByte();
                        int count = (length ^ 0xFF) + 2;
                        // The count is checked against the remaining space before writing, so a
                        // run can never overrun the channel buffer.
                        if (count > channel.Length - index) {
                            throw new InvalidDataException("RLE data exceeds the image dimensions");
                        }
                        for (int i = 0; i < count; i++) {
                            channel[index] = value;
                            index++;
                        }
                    } else if (length < 128) {
                        // A header from 0 to 127 copies header + 1 literal bytes. For example, 2
                        // copies the next 3 bytes.
                        int count = length + 1;
                        if (count > channel.Length - index) {
                            throw new InvalidDataException("RLE data exceeds the image dimensions");
                        }
                        for (int i = 0; i < count; i++) {
                            channel[index] = (byte)reader.ReadByte();
                            index++;
                        }
                    }
                }
            }
            return channel;
        }

        /// <summary>
        /// Renders the layer, crops it to the box of pixels with non-zero alpha, serializes the
        /// crop and returns its MD5 as lowercase hex. Because of the crop, two layers with the same
        /// visible content but different transparent margins give the same digest.
        /// </summary>
        private string GetFastHash()
        {
            if (this.initFastHash)
                return this.fastHashString;

            Bitmap image = GetImage();

            try
            {
                if (image == null)
                    return string.Empty;

                // Step 1: Find the bounding box of our image (scope to channel A)
                Rectangle boundingBox;
                BitmapData data = null;
                try
                {
                    data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

                    // The whole locked buffer is copied, including any stride padding, which is
                    // why indexing below uses Stride rather than Width.
                    byte[] scopeBuffer = new byte[data.Height * data.Stride];
                    Marshal.Copy(data.Scan0, scopeBuffer, 0, scopeBuffer.Length);

                    // The minimums start high and the maximums at 0, so if no pixel has non-zero
                    // alpha, minX stays above maxX and the empty test catches it.
                    int minX = Int32.MaxValue;
                    int maxX = 0;
                    int minY = Int32.MaxValue;
                    int maxY = 0;

                    for (int y = 0; y < data.Height; y++)
                        for (int x = 0; x < data.Width; x++)
                        {
                            // In memory, each pixel's bytes are B, G, R, A, so offset 3 is alpha.
                            byte a = scopeBuffer[y * data.Stride + (x * 4) + 3];

                            if (a == 0)
                                continue;

                            minX = Math.Min(minX, x);
                            maxX = Math.Max(maxX, x);
                            minY = Math.Min(minY, y);
                            maxY = Math.Max(maxY, y);
                        }

                    // Empty layer
                    if ((maxX < minX) || (maxY < minY))
                        return string.Empty;

                    // The right and bottom edges lie past the last opaque column and row.
                    boundingBox = Rectangle.FromLTRB(minX, minY, maxX + 1, maxY + 1);
                }
                finally
                {
                    if (data != null)
                        image.UnlockBits(data);
                }

                // No area, no thanks
                if ((boundingBox.Width <= 0) || (boundingBox.Height <= 0))
                    return string.Empty;


                // Step 2: Convert bmp, hash it
                byte[] rawImage;
                // The crop is drawn in pixel units, so the source box maps one to one onto the new
                // bitmap.
                using (Bitmap roi = new Bitmap(boundingBox.Width, boundingBox.Height))
                {
                    Rectangle destRect = new Rectangle(0, 0, boundingBox.Width, boundingBox.Height);

                    using (Graphics g = Graphics.FromImage(roi))
                        g.DrawImage(image, destRect, boundingBox, GraphicsUnit.Pixel);

                    ImageConverter converter = new ImageConverter();
                    // The converter yields the image's serialized bytes, and a null result is
                    // treated as no digest.
                    rawImage = converter.ConvertTo(roi, typeof(byte[])) as byte[];
                }

                if (rawImage == null)
                    return string.Empty;

                MD5 _md5 = new MD5CryptoServiceProvider();
                StringBuilder sb = new StringBuilder();

                foreach (byte hashData in _md5.ComputeHash(rawImage))
                    sb.Append(hashData.ToString("X2").ToLower());

                // This is the only place that fills the cache.
                this.fastHashString = sb.ToString();
                this.initFastHash = true;

                return this.fastHashString;
            }
            finally
            {
                if (image != null)
                    image.Dispose();
            }
        }

        /// <summary>
        /// Checks cheap fields first. IDs must match, and group layers are then equal regardless of
        /// visibility or content.
        /// </summary>
        public override bool Equals(object obj) {
            if (!(obj is Layer))
                return false;
            
            Layer other = obj as Layer;

            if (this.ID != other.ID)
                return false;

            if (IsGroupLayer)
                return true;

            // After that, effective visibility and the additional-info digest must match.
            if (ActualVisible != other.ActualVisible)
                return false;

            if (GetLayerHashString() != other.GetLayerHashString())
                return false;

            // Pixels are compared only when this layer's own digest is non-empty.
            if ((GetFastHash() != string.Empty) && (GetFastHash() != other.GetFastHash()))
                return false;

            return true;
        }

        public static bool operator ==(Layer l1, Layer l2) {
            // Casting to object keeps the null checks from calling this operator again.
            if ((object)l1 == null && (object)l2 == null)
                return true;

            if (((object)l1 == null) || ((object)l2 == null))
                return false;

            return (l1).Equals(l2); 
        }

        public static bool operator !=(Layer l1, Layer l2) {
            return !(l1 == l2);
        }

        /// <summary>
        /// Hashes each additional-info entry's RawData, skipping the name and ID entries so that
        /// renaming or renumbering does not change the result. The hex digests are joined in list
        /// order and hashed again into one fixed-length string, and an empty list gives the digest
        /// of an empty string.
        /// </summary>
        string GetLayerHashString()
        {
            MD5 _md5 = new MD5CryptoServiceProvider();
            StringBuilder sb = new StringBuilder();

            // Iterate through everything we care about
            foreach (AdditionalLayerInfo info in this.AdditionalInfos)
            {
                // These get stripped
                if ((info.Key == "luni") || (info.Key == "lyid"))
                    continue;

                foreach (byte hashData in _md5.ComputeHash(info.RawData))
                    sb.Append(hashData.ToString("X2").ToLower());
            }

            string actualHash = sb.ToString();

            sb.Clear();

            foreach (byte hashData in _md5.ComputeHash(Encoding.ASCII.GetBytes(actualHash)))
                sb.Append(hashData.ToString("X2").ToLower());

            return sb.ToString();
        }

        public void Dispose() {

        }

        public override string ToString() {
            // Returns the full Unicode name when one is stored, otherwise the truncated Name.
            return this.FullName;
        }
        #endregion Private methods
    }
}
