/*
 * Lists ruler units with explicit values one through eight, with Pixel last.
 */
namespace MELVOLIN.Assistor.Lite.Tools
{
    public enum LayerGuiderRulerUnit
    {
        LDPI = 1,
        MDPI = 2,
        TVDPI = 3,
        HDPI = 4,
        XHDPI = 5,
        XXHDPI = 6,
        XXXHDPI = 7,
        Pixel = 8,
    }
}
