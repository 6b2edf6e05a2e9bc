/*
 * Holds an image's height, width, channel count, depth and color mode, set once through the
 * constructor and changeable afterwards through its properties.
 */
using MELVOLIN.Common.Photoshop;

namespace MELVOLIN.Common.Photoshop.DataType
{
    class FileHeader
    {
        public FileHeader(int height, int width, short channelCount, short depth, ColorMode colorMode)
        {
            this.Height = height;
            this.Width = width;
            this.ChannelCount = channelCount;
            this.Depth = depth;
            this.ColorMode = colorMode;
        }

        public short ChannelCount { get; set; }

        public int Height { get; set; }

        public int Width { get; set; }

        public short Depth { get; set; }

        public ColorMode ColorMode { get; set; }
    }
}
