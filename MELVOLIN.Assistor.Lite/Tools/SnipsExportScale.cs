using System;
using MELVOLIN.Common.Framework;
using System.ComponentModel;

namespace MELVOLIN.Assistor.Lite.Tools
{
    /// <summary>
    /// 스냅의 배율을 열거합니다.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTextTypeConverter))]
    public enum SnipsExportScale
    {
        /// <summary>
        /// 100%입니다.
        /// </summary>
        [DisplayText("1:1")]
        None = 1,

        /// <summary>
        /// 200%입니다.
        /// </summary>
        [DisplayText("X2")]
        Twice,

        /// <summary>
        /// 50%입니다.
        /// </summary>
        [DisplayText("50%")]
        Half,

        /// <summary>
        /// Android device의 단위 크기에 맞게 변환합니다.
        /// </summary>
        LDPI,

        /// <summary>
        /// Android device의 단위 크기에 맞게 변환합니다.
        /// </summary>
        MDPI,

        /// <summary>
        /// Android device의 단위 크기에 맞게 변환합니다.
        /// </summary>
        TVDPI,

        /// <summary>
        /// Android device의 단위 크기에 맞게 변환합니다.
        /// </summary>
        HDPI,

        /// <summary>
        /// Android device의 단위 크기에 맞게 변환합니다.
        /// </summary>
        XHDPI,

        /// <summary>
        /// Android device의 단위 크기에 맞게 변환합니다.
        /// </summary>
        XXHDPI,

        /// <summary>
        /// Android device의 단위 크기에 맞게 변환합니다.
        /// </summary>
        XXXHDPI
    }
}
