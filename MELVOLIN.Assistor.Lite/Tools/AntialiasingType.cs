namespace MELVOLIN.Assistor.Lite.Tools
{
    /// <summary>
    /// 안티엘리어싱 타입을 표현합니다.
    /// </summary>
    public enum AntialiasingType
    {
        /// <summary>
        /// 안티엘리어싱 없음
        /// </summary>
        None = 1,

        /// <summary>
        ///  입자감
        /// </summary>
        Sharp,

        /// <summary>
        /// 선명하게
        /// </summary>
        Crisp,

        /// <summary>
        /// 강하게
        /// </summary>
        Strong,

        /// <summary>
        /// 부드럽게
        /// </summary>
        Smooth,
    }
}
