/*
 * Negates a double in both directions, so 5 in the source shows as -5 and an entry of -5 writes
 * back 5.
 */
using System;
using System.Globalization;

namespace MELVOLIN.Common.Converter
{
    public class DoubleNegativeConverter : ValueConverter<double, double>
    {
        protected override double Convert(double value, Type targetType, object parameter, CultureInfo culture)
        {
            return -value;
        }

        protected override double ConvertBack(double value, Type targetType, object parameter, CultureInfo culture)
        {
            return -value;
        }
    }
}
