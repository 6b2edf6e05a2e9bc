namespace MELVOLIN.Assistor.Lite
{
    /// <summary>
    /// 단위를 표현합니다.
    /// </summary>
    public enum PixelTypes
    {
        /// <summary>
        /// 픽셀 단위를 표현합니다.
        /// </summary>
        Pixel = 1,

        /// <summary>
        /// Android 디바이스 크기를 표현하며 1 UNIT는 120 pixels dpi, 0.75 x 로 표현됩니다.
        /// </summary>
        LDPI = 120,

        /// <summary>
        /// Android 디바이스 크기를 표현하며 1 UNIT는 160 pixels dpi, 1 x 로 표현됩니다.
        /// </summary>
        MDPI = 160,

        /// <summary>
        /// Android 디바이스 크기를 표현하며 1 UNIT는 240 pixels dpi, 1.5 x 로 표현됩니다.
        /// </summary>
        HDPI = 240,

        /// <summary>
        /// Android 디바이스 크기를 표현하며 1 UNIT는 320 pixels dpi, 2 x 로 표현됩니다.
        /// </summary>
        XHDPI = 320,

        /// <summary>
        /// Android 디바이스 크기를 표현하며 1 UNIT는 480 pixels dpi, 3 x 로 표현됩니다.
        /// </summary>
        XXHDPI = 480,
    }
}
