/*
 * Converts lengths between units by going through pixels: ConvertToPixel maps the source value to
 * pixels at the given dpi, ConvertFromPixel maps pixels to the target, and Convert chains the two.
 * The Android density units, LDPI through XXHDPI, scale by their density over dpi. A unit value
 * with no case passes through unchanged.
 */
using System;

namespace MELVOLIN.Common.Math
{
    /// <summary>
    /// 单位转换
    /// </summary>
    public static class UnitConverter
    {
        private static bool IsAndroidUnitType(UnitType type)
        {
            return type == UnitType.LDPI || type == UnitType.MDPI || type == UnitType.TVDPI || type == UnitType.HDPI || type == UnitType.XHDPI || type == UnitType.XXHDPI;
        }

        public static double Convert(double val, UnitType sourceUnit, UnitType targetUnit, double dpi = 96)
        {
            // Two density units give the value back as it is, with no scaling between densities,
            // so 10 in HDPI to MDPI returns 10.
            if (IsAndroidUnitType(sourceUnit) && IsAndroidUnitType(targetUnit))
            {
                return val;
            }

            // From a density unit to Pixel, dpi is forced to 160 whatever the caller passed, so 10
            // HDPI gives 10 * 240 / 160 = 15 px.
            if (IsAndroidUnitType(sourceUnit) && targetUnit == UnitType.Pixel)
            {
                dpi = 160d;
            }

            // Other pairs use the caller's dpi both ways. For example, 1 Inch to Centimeter at 96
            // dpi gives 96 px, then 96 / 96 * 2.54 = 2.54.
            double appxunit = ConvertToPixel(val, sourceUnit, dpi);
            return ConvertFromPixel(appxunit, targetUnit, dpi);
        }


        /// <summary>
        /// 转换成Pixel(px)单位
        /// </summary>
        public static double ConvertToPixel(double value, UnitType sourceUnit, double dpi = 96)
        {
            switch (sourceUnit)
            {
                case UnitType.Pixel:
                    return value;
                case UnitType.LDPI:
                    return value * (120.0 / dpi);
                case UnitType.MDPI:
                    return value * (160.0 / dpi);
                case UnitType.TVDPI:
                    return value * (213.0 / dpi);
                case UnitType.HDPI:
                    return value * (240.0 / dpi);
                case UnitType.XHDPI:
                    return value * (320.0 / dpi);
                case UnitType.XXHDPI:
                    return value * (480.0 / dpi);
                // Physical units multiply by dpi per inch, so at 96 dpi both 2.54 cm and 72 pt
                // give 96 px.
                case UnitType.Inch:
                    return value * dpi;
                case UnitType.Centimeter:
                    return value / 2.54 * dpi;
                case UnitType.Millimeter:
                    return value / 25.4 * dpi;
                case UnitType.Pica://6 Pica = 1 英寸; 1 Pica = 12 Point
                    return value * dpi / 6;
                case UnitType.Point://72 Point = 1 英寸
                    return value * dpi / 72;
            }
            // Any other unit value is treated as pixels.
            return value;
        }

        public static double ConvertFromPixel(double pixel, UnitType targetUnit, double dpi = 96)
        {
            // Each case is the inverse of its ConvertToPixel case, so a round trip at the same dpi
            // returns the input up to rounding.
            switch (targetUnit)
            {
                case UnitType.Pixel:
                    return pixel;
                case UnitType.LDPI:
                    return pixel * (dpi / 120.0);
                case UnitType.MDPI:
                    return pixel * (dpi / 160.0);
                case UnitType.TVDPI:
                    return pixel * (dpi / 213.0);
                case UnitType.HDPI:
                    return pixel * (dpi / 240.0);
                case UnitType.XHDPI:
                    return pixel * (dpi / 320.0);
                case UnitType.XXHDPI:
                    return pixel * (dpi / 480.0);
                case UnitType.Inch:
                    return pixel / dpi;
                case UnitType.Centimeter:
                    return pixel / dpi * 2.54;
                case UnitType.Millimeter:
                    return pixel / dpi * 25.4;
                case UnitType.Pica://6 Pica = 1 英寸; 1 Pica = 12 Point
                    return pixel / dpi * 6;
                case UnitType.Point://72 Point = 1 英寸
                    return pixel / dpi * 72;
            }
            return pixel;
        }
    }
}
