/*
 * Lists how a guide color is shown; DisplayText gives RGBAndHEX the label "RGB & HEX" for
 * EnumDisplayTextTypeConverter.
 */
using MELVOLIN.Common.Framework;
using System.ComponentModel;

namespace MELVOLIN.Assistor.Lite.Tools
{
    [TypeConverter(typeof(EnumDisplayTextTypeConverter))]
    public enum LayerGuiderColorType
    {
        RGB = 1,
        HEX = 2,
        [DisplayText("RGB & HEX")]
        RGBAndHEX = 3
    }
}
