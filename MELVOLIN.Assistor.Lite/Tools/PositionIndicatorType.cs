namespace MELVOLIN.Assistor.Lite.Tools
{
    /// <summary>
    /// 위치 표시자(+) 타입입니다.
    /// </summary>
    public enum PositionIndicatorType
    {
        /// <summary>
        /// 십자 모양의 위치 표시자입니다.
        /// </summary>
        Cross = 1,

        /// <summary>
        /// 십자 모양에 원이 포함된 위치 표시자입니다.
        /// </summary>
        CrossWithEllipse,

        /// <summary>
        /// 표시하지 않습니다.
        /// </summary>
        None,
    }
}
