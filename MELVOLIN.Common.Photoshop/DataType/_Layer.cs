using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using MELVOLIN.Common.Photoshop.Extension;

namespace MELVOLIN.Common.Photoshop.DataType
{
    internal partial class _Layer : IComparable<_Layer>, _ILayer, IDisposable
    {
        /// <summary>
        /// The cached image of this layer
        /// </summary>
        private Bitmap _image;

        /// <summary>
        /// The cached layer ID
        /// </summary>
        private int _id = -1;

        /// <summary>
        /// The cached layer type
        /// </summary>
        private LayerType _type = LayerType.Normal;

        /// <summary>
        /// Whether the MD5 key has been computed
        /// </summary>
        private bool _hasSetMD5;

        /// <summary>
        /// The cached MD5 key
        /// </summary>
        private string _md5Key = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="_Layer"/> class.
        /// </summary>
        /// <param name="layerRecord">The record corresponding to this layer</param>
        /// <param name="image">The image corresponding to this layer</param>
        /// <param name="additionalInfoDic">The added dictionary information</param>
        internal _Layer(_LayerRecord layerRecord, _LayerImageData image, Dictionary<string, _AdditionalLayerInfo> additionalInfoDic)
        {
            this._layerRecord = layerRecord;
            this._layerImageData = image;
            this._additionalInfoDic = additionalInfoDic;
            this.ChildLayers = new List<_Layer>();
            this.Position = new Rectangle(layerRecord.Left, layerRecord.Top, layerRecord.Right - layerRecord.Left, layerRecord.Bottom - layerRecord.Top);
            if (_additionalInfoDic.ContainsKey("luni"))
            {
                _AdditionalLayerInfo luni = _additionalInfoDic["luni"];
                string unicodename = Encoding.BigEndianUnicode.GetString(luni.Data, 4, (int)(luni.DataLength - 4));
                this.Name = unicodename.TrimEnd('\0');
            }
            else
            {
                this.Name = Encoding.Default.GetString(_layerRecord.Name);
            }
        }

        /// <summary>
        /// Gets or sets any additional layer info for this layer
        /// </summary>
        internal Dictionary<string, _AdditionalLayerInfo> _additionalInfoDic { get; set; }

        /// <summary>
        /// Gets the position of this layer
        /// </summary>
        public virtual Rectangle Position { get; private set; }

        /// <summary>
        /// Gets the name of the layer
        /// </summary>
        public virtual string Name { get; private set; }

        /// <summary>
        /// Gets the number of channels in the layer
        /// </summary>
        public virtual int NumOfChannels
        {
            get
            {
                return this._layerRecord.NumOfChannel;
            }
        }

        /// <summary>
        /// Gets the blending mode key
        /// </summary>
        public virtual string BlendModeKey
        {
            get
            {
                return Encoding.ASCII.GetString(this._layerRecord.BlendModeKey);
            }
        }

        /// <summary>
        /// Gets the opacity of this layer
        /// </summary>
        public virtual int Opacity
        {
            get
            {
                return this._layerRecord.Opacity;
            }
        }

        /// <summary>
        /// Gets the clipping of this layer
        /// </summary>
        public virtual Clipping Clipping
        {
            get
            {
                return (Clipping)this._layerRecord.Clipping;
            }
        }

        /// <summary>
        /// Gets a value indicating whether has an image.
        /// </summary>
        public virtual bool HasImage
        {
            get
            {
                return this.Position.Width != 0 && this.Position.Height != 0;
            }
        }

        /// <summary>
        /// The actual image for this layer
        /// </summary>
        public virtual Bitmap Image
        {
            get
            {
                if (this._image == null)
                {
                    this._image = this.GetLayerImage();
                }

                return this._image;
            }
        }

        /// <summary>
        /// Gets the layer ID
        /// </summary>
        public virtual int ID
        {
            get
            {
                if (this._id == -1)
                {
                    _AdditionalLayerInfo addinfo = _layerRecord.AdditionalInfo.FirstOrDefault(p => p.Key.SequenceEqual(Encoding.ASCII.GetBytes("lyid")));

                    // A layer record without an ID entry keeps -1.
                    if (addinfo != null)
                        this._id = EndianConverter.ConvertEndian(BitConverter.ToInt32(addinfo.Data, 0));
                }

                return this._id;
            }
        }

        /// <summary>
        /// Gets the type of this layer
        /// </summary>
        public virtual LayerType Type
        {
            get
            {
                if (this._type == LayerType.Normal && _additionalInfoDic.ContainsKey("lsct"))
                {
                    _AdditionalLayerInfo info = this._additionalInfoDic["lsct"];

                    this._type = (LayerType)EndianConverter.ConvertEndian(BitConverter.ToInt32(info.Data, 0));
                }

                return this._type;
            }
        }
        
        /// <summary>
        /// Gets a value indicating whether this layer is visible
        /// </summary>
        public virtual bool Visible
        {
            get
            {
                return (this._layerRecord.Flags & (1 << 1)) == 0;
            }
        }

        /// <summary>
        /// Gets or sets the child layers
        /// </summary>
        public virtual List<_Layer> ChildLayers { get; internal set; }

        /// <summary>
        /// Gets or sets the parent layers
        /// </summary>
        public virtual _Layer ParentLayer { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether this layer is a layer group
        /// </summary>
        public virtual bool IsGroupLayer { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [is text layer].
        /// </summary>
        public virtual bool IsTextLayer { get; private set; }

        /// <summary>
        /// Gets or sets the layer record.
        /// </summary>
        /// <value>The layer record.</value>
        internal _LayerRecord _layerRecord { get; set; }

        /// <summary>
        /// Gets or sets the layer image data.
        /// </summary>
        /// <value>The layer image data.</value>
        internal _LayerImageData _layerImageData { get; set; }

        /// <summary>
        /// Creates the layer object
        /// </summary>
        /// <param name="layerRecord">the layer record</param>
        /// <param name="image">the layer image</param>
        /// <param name="version">The version of the psd file</param>
        /// <returns>the layer object</returns>
        internal static _Layer Create(_LayerRecord layerRecord, _LayerImageData image, int version)
        {
            Dictionary<string, _AdditionalLayerInfo> additionalInfoDic = new Dictionary<string, _AdditionalLayerInfo>();

            foreach (_AdditionalLayerInfo info in layerRecord.AdditionalInfo)
            {
                additionalInfoDic.Add(Encoding.ASCII.GetString(info.Key), info);
            }

            if (additionalInfoDic.ContainsKey("lsct"))
            {
                LayerType type = (LayerType)EndianConverter.ConvertEndian(BitConverter.ToInt32(additionalInfoDic["lsct"].Data, 0));

                if (type == LayerType.BoundingSection || type == LayerType.ClosedFolder || type == LayerType.OpenFolder)
                {
                    _Layer layerGroup = new _Layer(layerRecord, image, additionalInfoDic);

                    layerGroup.IsTextLayer = false;
                    layerGroup.IsGroupLayer = true;

                    return layerGroup;
                }
            }

            if (additionalInfoDic.ContainsKey("TySh"))
            {
                _TextLayer textLayer = new _TextLayer(layerRecord, image, additionalInfoDic, version);

                textLayer.IsTextLayer = true;
                textLayer.IsGroupLayer = false;

                return textLayer;
            }

            _Layer layer = new _Layer(layerRecord, image, additionalInfoDic);

            layer.IsTextLayer = additionalInfoDic.ContainsKey("TySh");
            layer.IsGroupLayer = false;

            return layer;
        }

        /// <summary>
        /// Gets the descendent portion of this layer
        /// </summary>
        /// <returns>the descendent portion of this layer</returns>
        public IEnumerable<_ILayer> GetDescendants()
        {
            return this.GetDescendants(this);
        }

        /// <summary>
        /// Gets the descendants layer
        /// </summary>
        /// <param name="layer">the descendants</param>
        /// <returns>the layer objects</returns>
        private IEnumerable<_Layer> GetDescendants(_Layer layer)
        {
            foreach (_Layer each in layer.ChildLayers)
            {
                yield return each;

                foreach (_Layer child in this.GetDescendants(each))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// Gets the image of a layer
        /// </summary>
        /// <returns>the image of a layer</returns>
        private unsafe Bitmap GetLayerImage()
        {
            if (this.Position.Width == 0 || this.Position.Height == 0)
            {
                return null;
            }

            int i, j;
            byte[] aData = null;
            byte[] rData = null;
            byte[] gData = null;
            byte[] bData = null;

            for (i = 0; i < this._layerRecord.NumOfChannel; i++)
            {
                switch (this._layerRecord.ChannelInfos[i].ID)
                {
                    case ChannelID.Red:
                        rData = GetChannelImage(this._layerImageData.ChannelImageDatas[i], this.Position.Width, this.Position.Height);
                        break;
                    case ChannelID.Green:
                        gData = GetChannelImage(this._layerImageData.ChannelImageDatas[i], this.Position.Width, this.Position.Height);
                        break;
                    case ChannelID.blue:
                        bData = GetChannelImage(this._layerImageData.ChannelImageDatas[i], this.Position.Width, this.Position.Height);
                        break;
                    case ChannelID.TransparencyMask:
                        aData = GetChannelImage(this._layerImageData.ChannelImageDatas[i], this.Position.Width, this.Position.Height);
                        break;
                }
            }

            // The bitmap is made once every channel has decoded, so a channel that fails to
            // decode leaves no locked bitmap behind.
            Bitmap Bmp = new Bitmap(this.Position.Width, this.Position.Height, PixelFormat.Format32bppArgb);
            BitmapData bmpdata = Bmp.LockBits(new Rectangle(0, 0, this.Position.Width, this.Position.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            int* ptr = (int*)(void*)bmpdata.Scan0;

            for (j = 0; j < this.Position.Width * this.Position.Height; j++)
            {
                int c = ((aData != null ? aData[j] : 255) << 24)
                    | ((rData != null ? rData[j] : 255) << 16)
                    | ((gData != null ? gData[j] : 255) << 8)
                    | (bData != null ? bData[j] : 255);

                *ptr = c;

                ptr++;
            }

            Bmp.UnlockBits(bmpdata);

            return Bmp;
        }

        /// <summary>
        /// Gets the channel image from the channel image data
        /// </summary>
        /// <param name="data">The image data</param>
        /// <param name="width">The width of the image</param>
        /// <param name="height">The height of the image</param>
        /// <returns>The image as a byte array</returns>
        private static byte[] GetChannelImage(_ChannelImageData data, int width, int height)
        {
            switch (data.Compression)
            {
                case CompressionMethod.Raw:
                    if (data.ImageData == null || data.ImageData.Length < (long)width * height)
                    {
                        throw new InvalidDataException("Invalid channel data length");
                    }

                    return data.ImageData;
                case CompressionMethod.RLE:
                    return GetChannelImage(data.ImageData, width, height);
                case CompressionMethod.ZIPWithoutPrediction:
                case CompressionMethod.ZIPWithPrediction:
                    throw new NotSupportedException("Unsupported compression format: " + data.Compression);
                default:
                    throw new InvalidDataException("Invalid compression format");
            }
        }

        /// <summary>
        /// Gets the channel image
        /// </summary>
        /// <param name="data">The channel image data</param>
        /// <param name="width">The width of the image</param>
        /// <param name="height">The height of the image</param>
        /// <returns>The image as a byte array</returns>
        private static byte[] GetChannelImage(byte[] data, int width, int height)
        {
            int index = height * 2;

            if (data == null || data.Length < index)
            {
                throw new InvalidDataException("Invalid channel data length");
            }

            byte[] bitmap = new byte[width * height];

            using (BinaryReader stream = new BinaryReader(new MemoryStream(data, index, data.Length - index)))
            {
                int j = 0;

                while (stream.BaseStream.Position < stream.BaseStream.Length)
                {
                    int indicator = stream.ReadByte();

                    if (indicator > 128)
                    {
                        byte value = stream.ReadByte();
                        int count = (indicator ^ 0xff) + 2;

                        if (j + count > bitmap.Length)
                        {
                            throw new InvalidDataException("Invalid channel data length");
                        }

                        for (int s = 0; s < count; s++)
                        {
                            bitmap[j] = value;

                            j++;
                        }
                    }
                    else if (indicator < 128)
                    {
                        if (j + indicator + 1 > bitmap.Length)
                        {
                            throw new InvalidDataException("Invalid channel data length");
                        }

                        for (int s = 0; s < indicator + 1; s++)
                        {
                            bitmap[j] = stream.ReadByte();

                            j++;
                        }
                    }
                }
            }

            return bitmap;
        }

        /// <summary>
        /// Gets the MD5 key for current layer
        /// </summary>
        private string GetMD5Code()
        {
            if (_hasSetMD5 == true)
            {
                return _md5Key;
            }

            BitmapData bmpData = null;

            var bmp = this.Image;

            if (bmp == null)
            {
                return string.Empty;
            }

            Rectangle rect;

            try
            {
                bmpData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

                byte[] buf = new byte[bmpData.Height * bmpData.Stride];
                Marshal.Copy(bmpData.Scan0, buf, 0, buf.Length);

                int minX = int.MaxValue, maxX = 0;
                int minY = int.MaxValue, maxY = 0;

                for (int y = 0; y < bmpData.Height; y++)
                {
                    for (int x = 0; x < bmpData.Width; x++)
                    {
                        var a = buf[y * bmpData.Stride + 4 * x + 3];

                        if (a != 0)
                        {
                            if (x < minX)
                            {
                                minX = x;
                            }

                            if (x > maxX)
                            {
                                maxX = x;
                            }

                            if (y < minY)
                            {
                                minY = y;
                            }

                            if (y > maxY)
                            {
                                maxY = y;
                            }
                        }
                    }
                }

                if (maxX < minX || maxY < minY)
                {
                    return string.Empty;
                }

                // The right and bottom edges lie past the last opaque column and row.
                rect = Rectangle.FromLTRB(minX, minY, maxX + 1, maxY + 1);
            }
            finally
            {
                if (bmpData != null)
                {
                    bmp.UnlockBits(bmpData);
                }
            }

            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return string.Empty;
            }

            byte[] imgBuf;
            using (Bitmap newBitmap = new Bitmap(rect.Width, rect.Height))
            {
                Rectangle desRect = new Rectangle(0, 0, rect.Width, rect.Height);
                using (Graphics g = Graphics.FromImage(newBitmap))
                {
                    g.DrawImage(bmp, desRect, rect, GraphicsUnit.Pixel);
                }

                var bmpConverter = new ImageConverter();
                imgBuf = (byte[])bmpConverter.ConvertTo(newBitmap, typeof(byte[]));
            }

            if (imgBuf == null)
            {
                return string.Empty;
            }

            MD5CryptoServiceProvider md5Oper = new MD5CryptoServiceProvider();
            var checkSum = md5Oper.ComputeHash(imgBuf);

            StringBuilder md5Str = new StringBuilder();

            foreach (var c in checkSum)
            {
                md5Str.Append(c.ToString("x2").ToLower());
            }

            _md5Key = md5Str.ToString();

            _hasSetMD5 = true;

            return _md5Key;
        }

        public override string ToString()
        {
            StringBuilder result = new StringBuilder();

            result.Append(string.Format("名称：{0}", this.Name));
            result.Append(Environment.NewLine);
            result.Append(string.Format("类型：{0}", this.Type));
            result.Append(Environment.NewLine);
            result.Append(string.Format("图层ID：{0}", this.ID));
            result.Append(Environment.NewLine);
            result.Append(string.Format("图层区域：x:[{0}] y:[{1}] w:[{2}] h:[{3}]", this.Position.X, this.Position.Y, this.Position.Width, this.Position.Height));
            result.Append(Environment.NewLine);
            result.Append(string.Format("图层是否可见：{0}", this.Visible));
            result.Append(Environment.NewLine);
            result.Append(Environment.NewLine);
            result.Append("额外图层信息：");
            result.Append(Environment.NewLine);

            foreach (_AdditionalLayerInfo info in this._layerRecord.AdditionalInfo)
            {
                result.Append(string.Format("{0} | {1}", Encoding.ASCII.GetString(info.Key), Environment.NewLine));
            }

            result.Append(Environment.NewLine);
            result.Append(Environment.NewLine);

            return result.ToString();
        }

        /// <summary>
        /// Gets a value indicating whether 实际可见性.
        /// </summary>
        /// <value><c>true</c> if [actual visible]; otherwise, <c>false</c>.</value>
        public bool ActualVisible
        {
            get
            {
                for (_Layer layer = this; layer != null; layer = layer.ParentLayer)
                {
                    if (!layer.Visible)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns><c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is _Layer))
            {
                return false;
            }

            _Layer anotherLayer = obj as _Layer;

            if (this.ID != anotherLayer.ID)
            {
                return false;
            }

            if (this.IsGroupLayer)
            {
                return true;
            }

            if (this.GetMD5Code() != string.Empty && this.GetMD5Code() != anotherLayer.GetMD5Code())
            {
                return false;
            }

            if (this._layerRecord.EffectMd5 != anotherLayer._layerRecord.EffectMd5)
            {
                return false;
            }

            if (this.ActualVisible != anotherLayer.ActualVisible)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Implement operator ==
        /// </summary>
        /// <param name="x">left operator</param>
        /// <param name="y">right operator</param>
        /// <returns>true means match</returns>
        public static bool operator == (_Layer x, _Layer y)
        {
            if ((object)x == null && (object)y == null)
            {
                return true;
            }

            if ((object)x != null && (object)y != null)
            {
                return x.Equals(y);
            }

            return false;
        }

        /// <summary>
        /// Implement operator !=
        /// </summary>
        /// <param name="x">left operator</param>
        /// <param name="y">right operator</param>
        /// <returns>true means not match</returns>
        public static bool operator != (_Layer x, _Layer y)
        {
            return !(x == y);
        }

        public int CompareTo(_Layer other)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            if (this._image != null)
            {
                this._image.Dispose();
            }
        }
    }
}
