/*
 * Display density buckets, followed by physical and screen measurement units.
 */
using System;

namespace MELVOLIN.Common.Math
{
    public enum UnitType
    {
        LDPI,
        MDPI,
        TVDPI,
        HDPI,
        XHDPI,
        XXHDPI,

        Centimeter,
        Inch,
        Millimeter,
        Pica,
        Pixel,
        Point,
    }
}
