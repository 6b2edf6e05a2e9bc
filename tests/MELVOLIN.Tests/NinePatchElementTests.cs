/*
 * Builds small bitmaps and checks NinePatchElement's border: the 1-pixel frame around the image
 * whose black pixels mark stretchable and content ranges. Marks reads a row or column of that
 * frame as a string, with # for opaque black and . for any other pixel.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using MELVOLIN.Assistor.Lite.Tools;
using Xunit;

namespace MELVOLIN.Tests
{
    public class NinePatchElementTests
    {
        private static Bitmap Image(int width, int height, Func<int, int, Color> color)
        {
            var bitmap = new Bitmap(width, height);
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    bitmap.SetPixel(x, y, color(x, y));
            return bitmap;
        }

        private static string Marks(Bitmap source, Func<int, Point> at, int count)
        {
            // ToArgb is compared, so only opaque black counts; a transparent black pixel reads as
            // a dot.
            return new string(Enumerable.Range(0, count).Select(i => source.GetPixel(at(i).X, at(i).Y).ToArgb() == Color.Black.ToArgb() ? '#' : '.').ToArray());
        }

        [Fact]
        public void ASavedNinePatchReadsBackWithTheSameFlagsAndPadding()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".9.png");
            // The 4 x 3 image gains the frame, so Source is 6 x 5, and frame marks sit at indices
            // 1 to 4 across and 1 to 3 down.
            using (var image = Image(4, 3, (x, y) => Color.FromArgb(255, 10 * x, 20 * y, 200)))
            using (var element = NinePatchElement.Create(image,
                new[] { false, true, true, false, false }.ToList(), new[] { true, false, false, false }.ToList(), 1, 0, 3, 2))
            {
                // The expected marks are image columns 1 and 2 on the top and bottom, row 0 on the
                // left, and rows 0 and 1 on the right.
                Assert.Equal(".##.", Marks(element.Source, i => new Point(i + 1, 0), 4));
                Assert.Equal("#..", Marks(element.Source, i => new Point(0, i + 1), 3));
                Assert.Equal(".##.", Marks(element.Source, i => new Point(i + 1, 4), 4));
                Assert.Equal("##.", Marks(element.Source, i => new Point(5, i + 1), 3));
                element.Source.Save(path);

                // Reading the saved file back must reproduce every pixel of the 6 x 5 source,
                // frame included.
                using (var read = NinePatchElement.Create(path))
                {
                    Assert.Equal(element.Source.Size, read.Source.Size);
                    for (int x = 0; x < 6; x++)
                        for (int y = 0; y < 5; y++)
                            Assert.Equal(element.Source.GetPixel(x, y).ToArgb(), read.Source.GetPixel(x, y).ToArgb());
                }
            }
            File.Delete(path);
        }

        [Fact]
        public void AutoPatchStretchesTheLongestRunsOfAlikeColumnsAndRows()
        {
            // Red edges two pixels wide around a plain white middle.
            using (var image = Image(8, 7, (x, y) => x < 2 || x > 5 || y < 2 || y > 4 ? Color.Red : Color.White))
            using (var element = NinePatchElement.Create(image, new bool[9].ToList(), new bool[8].ToList(), 0, 0, 8, 7))
            {
                element.AutoPatch();

                // Columns 2 to 5 and rows 2 to 4 form the white middle, the longest run of alike
                // columns and rows, so they get marked; the bottom is expected to be marked along
                // its whole width.
                Assert.Equal("..####..", Marks(element.Source, i => new Point(i + 1, 0), 8));
                Assert.Equal("..###..", Marks(element.Source, i => new Point(0, i + 1), 7));
                Assert.Equal("########", Marks(element.Source, i => new Point(i + 1, 8), 8));
            }
        }
    }
}
