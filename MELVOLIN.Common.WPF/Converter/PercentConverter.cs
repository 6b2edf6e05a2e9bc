/*
 * Scales a fraction to a percentage for display and back, so 0.25 shows as 25 and an entry of 25
 * writes back 0.25.
 */
using System;
using System.Globalization;

namespace MELVOLIN.Common.Converter
{
    public class PercentConverter : ValueConverter<double, double>
    {
        protected override double Convert(double value, Type targetType, object parameter, CultureInfo culture)
        {
            return value * 100;
        }

        protected override double ConvertBack(double value, Type targetType, object parameter, CultureInfo culture)
        {
            return value / 100;
        }
    }

}
