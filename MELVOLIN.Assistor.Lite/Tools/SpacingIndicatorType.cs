namespace MELVOLIN.Assistor.Lite.Tools
{
    /// <summary>
    /// 스페이싱 표시자(<<--->>) 타입입니다.
    /// </summary>
    public enum SpacingIndicatorType
    {
        /// <summary>
        /// 중간이 끊어진 스페이싱 표시자입니다.
        /// </summary>
        Cutted = 1,

        /// <summary>
        /// 일반 실선 스페이싱 표시자입니다.
        /// </summary>
        Line,

        /// <summary>
        /// 굵고 양쪽으로 화살표 모양인 실선 스페이싱 표시자입니다.
        /// </summary>
        BoldLine
    }
}
