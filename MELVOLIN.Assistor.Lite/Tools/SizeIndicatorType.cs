namespace MELVOLIN.Assistor.Lite.Tools
{
    /// <summary>
    /// 크기 표시자(|---|) 타입입니다.
    /// </summary>
    public enum SizeIndicatorType
    {
        /// <summary>
        /// 중간이 끊어진 크기 표시자입니다.
        /// </summary>
        Cutted = 1,

        /// <summary>
        /// 일반 실선 크기 표시자입니다.
        /// </summary>
        Line,

        /// <summary>
        /// 표시하지 않습니다.
        /// </summary>
        None,
    }
}
