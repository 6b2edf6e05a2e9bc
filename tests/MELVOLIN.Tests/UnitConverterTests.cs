/*
 * Checks UnitConverter against fixed ratios. At the default of 96 dpi, one inch is 96 px, 2.54 cm,
 * 25.4 mm, 6 picas and 72 points, and a dpi that is passed in takes the place of 96. The last
 * argument of each Assert.Equal is the number of decimal places compared.
 */
using MELVOLIN.Common.Math;
using Xunit;

namespace MELVOLIN.Tests
{
    public class UnitConverterTests
    {
        [Fact]
        public void ConvertsPixelsToPrintUnitsAndBack()
        {
            Assert.Equal(96, UnitConverter.Convert(1, UnitType.Inch, UnitType.Pixel), 6);
            Assert.Equal(2.54, UnitConverter.Convert(96, UnitType.Pixel, UnitType.Centimeter), 6);
            Assert.Equal(25.4, UnitConverter.Convert(96, UnitType.Pixel, UnitType.Millimeter), 6);
            Assert.Equal(6, UnitConverter.Convert(96, UnitType.Pixel, UnitType.Pica), 6);
            Assert.Equal(72, UnitConverter.Convert(96, UnitType.Pixel, UnitType.Point), 6);
            Assert.Equal(300, UnitConverter.Convert(1, UnitType.Inch, UnitType.Pixel, 300), 6);
        }

        [Fact]
        public void DensityUnitsUseTheirDpiAgainstPixelsAndStayEqualAmongThemselves()
        {
            // dp -> px is taken at 160 dpi whatever dpi is given.
            Assert.Equal(15, UnitConverter.Convert(10, UnitType.HDPI, UnitType.Pixel, 96), 6);
            // By the expected values, LDPI gives 0.75 px per unit, HDPI 1.5 and XHDPI 2, as 40 px
            // gives 20. Between two density units the number stays the same.
            Assert.Equal(7.5, UnitConverter.Convert(10, UnitType.LDPI, UnitType.Pixel), 6);
            Assert.Equal(10, UnitConverter.Convert(10, UnitType.LDPI, UnitType.XXHDPI), 6);
            Assert.Equal(20, UnitConverter.Convert(40, UnitType.Pixel, UnitType.XHDPI, 160), 6);
        }
    }
}
