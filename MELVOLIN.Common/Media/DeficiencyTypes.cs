/*
 * Color vision categories, with Normal meaning no deficiency.
 */
namespace MELVOLIN.Common.Media
{
    public enum DeficiencyTypes
    {
        Normal,
        Protanomaly,
        Deuteranomaly,
        Tritanomaly,
        Achromatopsia,
    }
}
