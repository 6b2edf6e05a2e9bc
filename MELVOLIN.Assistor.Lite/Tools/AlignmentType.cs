namespace MELVOLIN.Assistor.Lite.Tools
{
    /// <summary>
    /// 정렬 타입입니다.
    /// </summary>
    public enum AlignmentType
    {
        /// <summary>
        /// 좌상단 정렬입니다.
        /// </summary>
        LeftTop = 1,

        /// <summary>
        /// 중앙상단 정렬입니다.
        /// </summary>
        CenterTop,

        /// <summary>
        /// 우상단 정렬입니다.
        /// </summary>
        RightTop,

        /// <summary>
        /// 좌중단 정렬입니다.
        /// </summary>
        LeftMiddle,

        /// <summary>
        /// 중앙 정렬입니다.
        /// </summary>
        CenterMiddle,

        /// <summary>
        /// 우중단 정렬입니다.
        /// </summary>
        RightMiddle,

        /// <summary>
        /// 좌하단 정렬입니다.
        /// </summary>
        LeftBottom,

        /// <summary>
        /// 중앙하단 정렬입니다.
        /// </summary>
        CenterBottom,

        /// <summary>
        /// 우하단 정렬입니다.
        /// </summary>
        RightBottom
    }
}
