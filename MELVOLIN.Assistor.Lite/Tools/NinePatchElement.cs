using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace MELVOLIN.Assistor.Lite.Tools
{
    /// <summary>
    /// A nine-patch image: the picture, the columns and rows that stretch, and the content area.
    /// Source is the .9.png form, the picture inside a 1-pixel border whose black pixels mark the
    /// stretching columns (top) and rows (left) and the content area (bottom and right).
    /// </summary>
    public class NinePatchElement : IDisposable
    {
        private readonly Bitmap _image;
        private readonly List<bool> _horizontal;
        private readonly List<bool> _vertical;
        private readonly int _contentLeft;
        private readonly int _contentTop;
        private readonly int _contentRight;
        private readonly int _contentBottom;

        private NinePatchElement(Bitmap image, List<bool> horizontal, List<bool> vertical, int contentLeft, int contentTop, int contentRight, int contentBottom)
        {
            _image = image;
            _horizontal = horizontal;
            _vertical = vertical;
            _contentLeft = contentLeft;
            _contentTop = contentTop;
            _contentRight = contentRight;
            _contentBottom = contentBottom;
            Render();
        }

        public Bitmap Source { get; private set; }

        /// <summary>
        /// An element of a copy of the image: flags one per column and row (one entry longer than
        /// the side), the content area from its left and top to its right and bottom edges.
        /// </summary>
        public static NinePatchElement Create(Bitmap image, List<bool> horizontal, List<bool> vertical, int contentLeft, int contentTop, int contentRight, int contentBottom)
        {
            var copy = image.Clone(new Rectangle(0, 0, image.Width, image.Height), PixelFormat.Format32bppArgb);
            return new NinePatchElement(copy, horizontal, vertical, contentLeft, contentTop, contentRight, contentBottom);
        }

        /// <summary>
        /// Reads a .9.png file.
        /// </summary>
        public static NinePatchElement Create(string path)
        {
            using (var file = new Bitmap(path))
            {
                int width = file.Width - 2, height = file.Height - 2;
                var horizontal = Enumerable.Range(0, width + 1).Select(x => x < width && IsMark(file, x + 1, 0)).ToList();
                var vertical = Enumerable.Range(0, height + 1).Select(y => y < height && IsMark(file, 0, y + 1)).ToList();
                var contentColumns = Enumerable.Range(0, width).Where(x => IsMark(file, x + 1, height + 1)).ToList();
                var contentRows = Enumerable.Range(0, height).Where(y => IsMark(file, width + 1, y + 1)).ToList();
                var image = file.Clone(new Rectangle(1, 1, width, height), PixelFormat.Format32bppArgb);
                return new NinePatchElement(image, horizontal, vertical,
                    contentColumns.Count > 0 ? contentColumns.First() : 0,
                    contentRows.Count > 0 ? contentRows.First() : 0,
                    contentColumns.Count > 0 ? contentColumns.Last() + 1 : width,
                    contentRows.Count > 0 ? contentRows.Last() + 1 : height);
            }
        }

        /// <summary>
        /// Marks as stretching the longest run of alike columns and the longest run of alike rows;
        /// an image without such runs stretches at its middle.
        /// </summary>
        public void AutoPatch()
        {
            Mark(_horizontal, _image.Width, (a, b) => Enumerable.Range(0, _image.Height).All(y => _image.GetPixel(a, y) == _image.GetPixel(b, y)));
            Mark(_vertical, _image.Height, (a, b) => Enumerable.Range(0, _image.Width).All(x => _image.GetPixel(x, a) == _image.GetPixel(x, b)));
            Render();
        }

        private static void Mark(List<bool> flags, int length, Func<int, int, bool> alike)
        {
            int bestStart = length / 2, bestLength = 1, start = 0;
            for (int i = 1; i <= length; i++)
            {
                if (i < length && alike(i - 1, i)) continue;
                if (i - start > bestLength)
                {
                    bestStart = start;
                    bestLength = i - start;
                }
                start = i;
            }
            for (int i = 0; i < flags.Count; i++)
            {
                flags[i] = i >= bestStart && i < bestStart + bestLength;
            }
        }

        private static bool IsMark(Bitmap bitmap, int x, int y)
        {
            return bitmap.GetPixel(x, y).ToArgb() == Color.Black.ToArgb();
        }

        private void Render()
        {
            if (Source != null) Source.Dispose();
            int width = _image.Width, height = _image.Height;
            var source = new Bitmap(width + 2, height + 2, PixelFormat.Format32bppArgb);
            using (var graphics = Graphics.FromImage(source))
            {
                graphics.DrawImage(_image, new Rectangle(1, 1, width, height));
            }
            for (int x = 0; x < width; x++)
            {
                if (_horizontal[x]) source.SetPixel(x + 1, 0, Color.Black);
                if (x >= _contentLeft && x < _contentRight) source.SetPixel(x + 1, height + 1, Color.Black);
            }
            for (int y = 0; y < height; y++)
            {
                if (_vertical[y]) source.SetPixel(0, y + 1, Color.Black);
                if (y >= _contentTop && y < _contentBottom) source.SetPixel(width + 1, y + 1, Color.Black);
            }
            Source = source;
        }

        public void Dispose()
        {
            _image.Dispose();
            Source.Dispose();
        }
    }
}
