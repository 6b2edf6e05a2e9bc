namespace MELVOLIN.Assistor.Lite.Tools
{
    /// <summary>
    /// 스냅 파일의 포맷입니다.
    /// </summary>
    public enum SnipsFormat
    {
        /// <summary>
        /// PNG 포맷입니다.
        /// </summary>
        PNG = 1,


        /// <summary>
        /// JPG 포맷입니다.
        /// </summary>
        JPG = 2,

        /// <summary>
        /// BMP 포맷입니다.
        /// </summary>
        BMP = 3,

        /// <summary>
        /// PSD 포맷입니다.
        /// </summary>
        PSD = 4
    }
}
