namespace MELVOLIN.Assistor.Lite.Tools
{
    /// <summary>
    /// Layer Guider Color 를 열거합니다.
    /// </summary>
    public enum LayerGuiderColor
    {
        /// <summary>
        /// 레드
        /// </summary>
        Red,

        /// <summary>
        /// 오렌지
        /// </summary>
        Orange,

        /// <summary>
        /// 그린
        /// </summary>
        Green,

        /// <summary>
        /// 블루
        /// </summary>
        Blue,

        /// <summary>
        /// 퍼플
        /// </summary>
        Purple,

        /// <summary>
        /// 마젠타
        /// </summary>
        Magenta,

        /// <summary>
        /// 화이트
        /// </summary>
        White,

        /// <summary>
        /// 블랙
        /// </summary>
        Black,
    }
}
