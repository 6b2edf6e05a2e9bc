namespace MELVOLIN.Common.Photoshop.DataType
{
    /// <summary>
    /// GlobalLayerMaskInfo information
    /// </summary>
    public class GlobalLayerMaskInfo
    {
        /// <summary>
        /// Initializes a new instance of this class
        /// </summary>
        /// <param name="length">Length of block.</param>
        /// <param name="overlayColorSpace">Overlay color space.</param>
        /// <param name="colorComponents">Color components (4 values).</param>
        /// <param name="opacity">Opacity (0-100).</param>
        /// <param name="kind">Kind.</param>
        /// <param name="filter">Filter. (length bytes) zero.</param>
        public GlobalLayerMaskInfo(int length, short overlayColorSpace, byte[] colorComponents, short opacity, byte kind, byte[] filter)
        {
            // The block length is stored as given and not checked against the other fields.
            Length = length;
            OverlayColorSpace = overlayColorSpace;
            ColorComponents = colorComponents;
            Opacity = opacity;
            Kind = kind;
            Filter = filter;
        }

        /// <summary>
        /// Gets or sets the length of block see introduction
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// Gets or sets the overlay color space.
        /// </summary>
        public short OverlayColorSpace { get; set; }

        /// <summary>
        /// Gets or sets Color components (4 values).
        /// </summary>
        public byte[] ColorComponents { get; set; }

        /// <summary>
        /// Gets or sets the opacity (0-100).
        /// </summary>
        public short Opacity { get; set; }

        /// <summary>
        /// Gets or sets the kind.
        /// </summary>
        public byte Kind { get; set; }

        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        public byte[] Filter { get; set; }
    }
}
