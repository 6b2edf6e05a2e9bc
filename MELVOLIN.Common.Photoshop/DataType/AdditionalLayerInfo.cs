using MELVOLIN.Common.Photoshop.Extension;
using MELVOLIN.Common.Photoshop.Additional;
using System.ComponentModel.Composition;
namespace MELVOLIN.Common.Photoshop.DataType
{
    /// <summary>
    /// MEF export with an empty Key, used as the generic holder for blocks that no keyed reader
    /// claims.
    /// </summary>
    [Export(typeof(IAdditionalInfo))]
    [ExportMetadata("Key", "")]
    /// <summary>
    /// Additional layer information
    /// </summary>
    public class AdditionalLayerInfo : IAdditionalInfo
    {
        readonly string _Key = string.Empty;
        byte[] _Data;

        /// <summary>
        /// The data array is kept as passed, without a copy.
        /// </summary>
        public AdditionalLayerInfo(string key, byte[] data)
        {
            _Key = key;
            _Data = data;
        }
        /// 
        /// Get the key of AdditionalLayerInformation block.
        /// 
        public override string Key
        {
            get { return _Key; }
        }
        /// 
        /// Get the data of AdditionalLayerInformation block.
        /// 
        public override byte[] RawData
        {
            get { return _Data; }
        }

        /// 
        /// Get the key of AdditionalLayerInformation block.
        /// 
        public override string ToString()
        {
            return Key;
        }
    }
}
