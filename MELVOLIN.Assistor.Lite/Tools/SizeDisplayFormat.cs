using MELVOLIN.Common.Framework;
using System.ComponentModel;

namespace MELVOLIN.Assistor.Lite.Tools
{
    /// <summary>
    /// 크기 표시 포맷입니다.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTextTypeConverter))]
    public enum SizeDisplayFormat
    {
        /// <summary>
        /// 가로만 표시하는 포맷입니다.
        /// </summary>
        Width = 1,

        /// <summary>
        /// 세로만 표시하는 포맷입니다.
        /// </summary>
        Height,

        /// <summary>
        /// 가로 X 세로로 표시하는 포맷입니다.
        /// </summary>
        [DisplayText("Width & Height")]
        WidthAndHeight
    }
}
