/*
 * Defines the enums and structs that mirror the sections of a layered PSD/PSB image file: numeric
 * codes for channels, color modes, compression, resources and format version, and
 * underscore-prefixed structs for the header, layer records, masks, blending ranges and text
 * settings. Each public enum declares an explicit backing type and explicit values, so a number of
 * that width casts directly to a named case. IPSDDocument and _ILayer describe the document and
 * layer views built from these records. A partial Layer adds a lazy depth-first walk over its
 * ChildLayers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using MELVOLIN.Common.Photoshop.Additional;
using MELVOLIN.Common.Photoshop.DataType.Util;

namespace MELVOLIN.Common.Photoshop.DataType
{
	/// <summary>
	/// Sequential layout with Pack = 1 makes this exactly four bytes with no padding, at offsets 0,
	/// 1, 2, 3 in Blue, Green, Red, Alpha order.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct BGRA
    {
        public byte Blue;
        public byte Green;
        public byte Red;
        public byte Alpha;
    }
    /// <summary>
    /// Backed by short so a 16-bit id casts directly; non-negative values name color channels,
    /// negative values name the mask channels, and any other number cast here stays an unnamed
    /// ChannelID.
    /// </summary>
    public enum ChannelID : short
    {
        Red = 0,
        Green = 1,
        blue = 2,
        TransparencyMask = -1,
        UserLayerMask = -2,
        RealUserLayerMask = -3
    }
    /// <summary>
    /// Byte-backed to match the one-byte Clipping field of _LayerRecord, which can be cast to it
    /// directly.
    /// </summary>
    public enum Clipping : byte
    {
        Base = 0,
        NoneBase = 1
    }
    /// <summary>
    /// The values skip 5 and 6, so casting either yields an unnamed ColorMode rather than an error;
    /// a switch on this type needs a default branch.
    /// </summary>
    public enum ColorMode : short
    {
        Bitmap = 0,
        Grayscale = 1,
        Indexed = 2,
        RGB = 3,
        CMYK = 4,
        Multichannel = 7,
        Duotone = 8,
        Lab = 9
    }
    /// <summary>
    /// Four short-backed codes from 0 to 3; any other number cast here is unnamed.
    /// </summary>
    public enum CompressionMethod : short
    {
        Raw = 0,
        RLE = 1,
        ZIPWithoutPrediction = 2,
        ZIPWithPrediction = 3
    }
    /// <summary>
    /// Mutable document contract: every section is a settable list or object, and implementers must
    /// also be disposable.
    /// </summary>
    internal interface IPSDDocument :IDisposable
    {
        List<ImageResourceBlock> ImageResources { get; set; }

        List<Layer> Layers { get; set; }
        GlobalLayerMaskInfo GlobalMask { get; set; }
        List<IAdditionalInfo> AdditionalInfos { get; set; }
    }
    /// <summary>
    /// Int-backed; Normal is -1, outside the 0 to 3 range used by the other cases.
    /// </summary>
    public enum LayerType : int
    {
        Normal = -1,
        AnyOther = 0,
        OpenFolder = 1,
        ClosedFolder = 2,
        BoundingSection = 3
    }
    /// <summary>
    /// Every named id, up to 10000, fits in a short; the numbering has gaps (for example 1002, 1004
    /// and 1031), and Unknown = 0 is the only value below 1000.
    /// </summary>
    public enum ResourceID : short
    {
        Unknown = 0,
        BasicInfo = 1000,
        PrintInfoRecordOfMacintosh = 1001,
        IndexedColorTable = 1003,
        ResolutionInfo = 1005,
        NameOfAlphaChannels = 1006,
        DisplayInfo = 1007,
        Caption = 1008,
        BorderInfo = 1009,
        BackgroundColor = 1010,
        PrintFlag = 1011,
        GrayscaleInfo = 1012,
        ColorHalftonInfo = 1013,
        DuotoneHalftonInfo = 1014,
        GraysacleTransferInfo = 1015,
        ColorTransferFunctions = 1016,
        DuotoneTransferFunctions = 1017,
        DuotoneImageInfo = 1018,
        DotRange = 1019,
        Obsolete1 = 1020,
        EPSOptions = 1021,
        QuickMaskInfo = 1022,
        Obsolete2 = 1023,
        LayerStateInfo = 1024,
        WorkingPath = 1025,
        LayersGroupInfo = 1026,
        Obsolete3 = 1027,
        IPTC_NAA_Record = 1028,
        ImageModeForRawFormatFile = 1029,
        JPEG_Quality = 1030,
        GridGuidesInfo = 1032,
        ThumbnailResource4 = 1033,
        CopyrightFlag = 1034,
        URL = 1035,
        ThumbnailResource5 = 1036,
        GlobalAngle = 1037,
        ColorSamplers = 1038,
        ICCProfile = 1039,
        WaterMark = 1040,
        ICCUntaggedProfile = 1041,
        EffectsVisible = 1042,
        SpotHalftone = 1043,
        IDSeedNumber = 1044,
        UnicodeAlphaName = 1045,
        IndexedColorTableCount = 1046,
        TransparencyIndex = 1047,
        GlobalAltitude = 1049,
        Slices = 1050,
        WorkflowURL = 1051,
        JumpToXPEP = 1052,
        AlphaID = 1053,
        URLList = 1054,
        VersionInfo = 1057,
        EXIF1 = 1058,
        EXIF2 = 1059,
        XMP = 1060,
        CaptionDigest = 1061,
        PrintScale = 1062,
        PixelAspectRatio = 1064,
        LayerComps = 1065,
        AlternateDuotoneColors = 1066,
        AlternateSpotColors = 1067,
        LayerSelectionID = 1069,
        HDRToningInfo = 1070,
        PrintInfoOnCS2 = 1071,
        LayerGroupEnabledID = 1072,
        ColorSamplersResource = 1073,
        MeasurementScale = 1074,
        TimelineInfo = 1075,
        SheetDisclosure = 1076,
        DisplayInfoStructure = 1077,
        OnionSkins = 1078,
        CountInfo = 1080,
        PrintInfoOnCS5 = 1082,
        PrintStyle = 1083,
        MacintoshNSPrintInfo = 1084,
        WindowsDevMode = 1085,
        AutoSaveFilePath = 1086,
        AutoSaveFormat = 1087,
        ClipPathName = 2999,
        ImageReadyVariables = 7000,
        ImageReadyDataSets = 7001,
        LightroomWorkflow = 8000,
        PrintFlagsInfo = 10000
    }
    /// <summary>
    /// Packed sequentially, the six doubles take 48 bytes with no padding, in the field order
    /// shown.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Transform
    {
        public double XX;
        public double XY;
        public double YX;
        public double TT;
        public double TX;
        public double TY;
    }
    public enum Version : short
    {
        PSD = 1,
        PSB = 2
    }
    /// <summary>
    /// DataLength is 64-bit; Signature and Key are fixed at four bytes only when the struct is
    /// marshaled, since SizeConst does not constrain arrays created in managed code.
    /// </summary>
    struct _AdditionalLayerInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Signature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Key;
        public Int64 DataLength;
        public byte[] Data;
    }
    /// <summary>
    /// The ID marshals as a 16-bit value to match its short backing, while DataLength is 64-bit.
    /// </summary>
    struct _Channel
    {
        [MarshalAs(UnmanagedType.I2)]
        public ChannelID ID;
        public Int64 DataLength;
    }
    struct _ChannelImageData
    {
        [MarshalAs(UnmanagedType.I2)]
        public CompressionMethod Compression;
        public byte[] ImageData;
    }
    struct _ChannelRange
    {
        public int SourceRange;
        public int DestRange;
    }
    struct _ColorModeDataSection
    {
        public int Length;
        public byte[] Data;
    }
    /// <summary>
    /// Marshaled with Pack = 1 this header is 26 bytes: Signature 4, Version 2, Reserved 6,
    /// ChannelCount 2, Height 4, Width 4, Depth 2, ColorMode 2; Version takes two bytes because of
    /// its short backing.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct _FileHeaderSection
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Signature;
        public Version Version;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] Reserved;
        public short ChannelCount;
        public int Height;
        public int Width;
        public short Depth;
        [MarshalAs(UnmanagedType.I2)]
        public ColorMode ColorMode;
    }
    /// <summary>
    /// ColorComponents marshals as exactly eight bytes, while Filter has no fixed size.
    /// </summary>
    struct _GlobalLayerMaskInfo
    {
        public int Length;
        public short OverlayColorSpace;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] ColorComponents;
        public short Opacity;
        public byte Kind;
        public byte[] Filter;
    }
    /// <summary>
    /// Read-only layer view: ParentLayer and ChildLayers link the concrete _Layer tree, and
    /// GetDescendants returns the subtree typed as _ILayer.
    /// </summary>
    interface _ILayer
    {
        Rectangle Position { get; }
        string Name { get; }
        int NumOfChannels { get; }
        string BlendModeKey { get; }
        int Opacity { get; }
        Clipping Clipping { get; }
        bool HasImage { get; }
        Bitmap Image { get; }
        int ID { get; }
        LayerType Type { get; }
        bool Visible { get; }
        List<_Layer> ChildLayers { get; }
        _Layer ParentLayer { get; }

        bool IsGroupLayer { get;}
        bool IsTextLayer { get; }
        IEnumerable<_ILayer> GetDescendants();
    }
    struct _ImageResourceSection
    {
        public Int32 Length;
        public _ImageResourceBlock[] Resources;
    }
    struct _LayerAndMaskInfoSection
    {
        public Int64 Length;
        public _LayerInfo LayerInfo;
        public _GlobalLayerMaskInfo MaskInfo;
        public _AdditionalLayerInfo[] AdditionalInfo;
    }
    struct _LayerBlendingRangesData
    {
        public int Length;
        public int CompositeGrayBlendSource;
        public int CompositeGrayBlendDestinationRange;
        public _ChannelRange[] ChannelRanges;
    }
    struct _LayerImageData
    {
        public int Channels;
        public _ChannelImageData[] ChannelImageDatas;
    }
    struct _LayerInfo
    {
        /// <summary>
        /// Length of layer info section(rounded to nearest 2) + Length of layer info section(64bit), or 0
        /// </summary>
        public Int64 Length;
        /// <summary>
        /// レイヤ全体に関する数と resourceの存在。符号クリアにより透過ピクセルを保持可用性。psd/psb
        /// レイヤ全体の数、マスクの先頭から始まるスタックデータや背景のデータは負数で与えられる
        /// Layer count. If it is a negative number, its absolute value is the number of layers, and the first alpha channel contains the transparency data of Merged result.(psd/psb)
        /// </summary>
        public Int16 LayerCount;
        /// <summary>
        /// LayerCount個格納
        /// </summary>
        public _LayerRecord[] Records;
        /// <summary>
        /// LayerCount個格納
        /// </summary>
        public _LayerImageData[] LayerImages;
        public bool AlphaContainsTransparency;
    }
    /// <summary>
    /// Holds two rectangles, each stored as Top, Left, Bottom, Right: the Bitmap bounds first and
    /// the Vector bounds last, with the flag and background bytes between them.
    /// </summary>
    struct _LayerMaskAdjustmentLayerData
    {
        public Int32 Length;
        public Int32 BitmapTop;
        public Int32 BitmapLeft;
        public Int32 BitmapBottom;
        public Int32 BitmapRight;
        public byte DefaultColor;
        public byte Flags;
        public Int16 Padding;
        public byte RealFlags;
        public byte RealUserMaskBackground;
        public Int32 VectorTop;
        public Int32 VectorLeft;
        public Int32 VectorBottom;
        public Int32 VectorRight;

    }
    /// <summary>
    /// The bounds are edges, not a size: width is Right - Left and height is Bottom - Top, so Left
    /// 10 and Right 110 give a width of 100.
    /// </summary>
    struct _LayerRecord
    {
        public Int32 Top;
        public Int32 Left;
        public Int32 Bottom;
        public Int32 Right;
        public Int16 NumOfChannel;
        public _Channel[] ChannelInfos;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Signature;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] BlendModeKey;
        /// <summary>
        /// offまで0-255
        /// 0::Transparent
        /// 255:Opaque
        /// 20%:51
        /// 30%:77
        /// 40%:102
        /// 50%:128~130
        /// 60%:153
        /// 70%:179
        /// 80%:204
        /// </summary>
        public byte Opacity;
        /// <summary>
        /// 0:Base
        /// 1:Non-base
        /// </summary>
        public byte Clipping;
        public byte Flags;
        public byte Filter;
        public Int32 LengthOfExtra;
        public _LayerMaskAdjustmentLayerData MaskData;
        public _LayerBlendingRangesData BlendingRanges;
        /// <summary>
        /// The name is held as raw bytes rather than as a decoded string.
        /// </summary>
        public byte[] Name;
        public _AdditionalLayerInfo[] AdditionalInfo;
        public string EffectMd5;
    }
    /// <summary>
    /// The text and warp settings each pair a short version, an Int32 descriptor version and a
    /// Descriptor; the four doubles give the bounds in Left, Top, Right, Bottom order.
    /// </summary>
    struct _TypeToolObjectSetting
    {
        public short Version;
        public Transform Transform;
        public short TextVersion;
        public Int32 TextDescriptorVersion;
        public Descriptor TextData;
        public short WarpVersion;
        public Int32 WarpDescriptorVersion;
        public Descriptor WarpData;
        public double Left;
        public double Top;
        public double Right;
        public double Bottom;

    }
    public partial class Layer:IDisposable
    {
        /// <summary>
        /// Lazily yields every descendant in pre-order depth-first order and never this layer
        /// itself: children A (with child A1) and B yield A, A1, B. No children gives an empty
        /// sequence; ChildLayers must be non-null when enumeration starts, or the Count check
        /// throws.
        /// </summary>
        public IEnumerable<Layer> YieldAllLayers()
        {
            if (this.ChildLayers.Count > 0)
            {
                foreach (var item in this.ChildLayers)
                {
                    foreach (var descendant in this.YieldLayers(item))
                    {
                        yield return descendant;
                    }
                }
            }
        }

        /// <summary>
        /// Yields the given layer before recursing into its ChildLayers in list order; each nesting
        /// level adds another iterator, so every item passes up through one iterator per ancestor
        /// level.
        /// </summary>
        IEnumerable<Layer> YieldLayers(Layer layer)
        {
            yield return layer;
            foreach (var item in layer.ChildLayers)
            {
                foreach (var descendant in this.YieldLayers(item))
                {
                    yield return descendant;
                }
            }
        }
    }
}
