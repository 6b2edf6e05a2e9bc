/*
 * Metadata contract exposing one read-only string Key, marked with a DefaultValue attribute.
 */
using System.ComponentModel;
using MELVOLIN.Common.Photoshop.Additional;

namespace MELVOLIN.Common.Photoshop.Additional
{
    public interface IAdditionalInfoMetadata
    {
        [DefaultValue("")]
        string Key { get; }
    }
}
