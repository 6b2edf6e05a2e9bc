namespace MELVOLIN.Assistor.Lite
{
    /// <summary>
    /// 아이콘 크기를 열거합니다.
    /// </summary>
    public enum IconSize
    {
        /// <summary>
        /// 16 X 16 입니다.
        /// </summary>
        Size16,

        /// <summary>
        /// 32 X 32 입니다.
        /// </summary>
        Size32,

        /// <summary>
        /// 48 X 48 입니다.
        /// </summary>
        Size48,

        /// <summary>
        /// 64 X 64 입니다.
        /// </summary>
        Size64,

        /// <summary>
        /// 128 X 128 입니다.
        /// </summary>
        Size128,

        /// <summary>
        /// 256 X 256 입니다.
        /// </summary>
        Size256,

        /// <summary>
        /// 512 X 512 입니다.
        /// </summary>
        Size512,
    }
}
