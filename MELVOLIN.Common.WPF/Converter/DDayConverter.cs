/*
 * Shows a date as the whole number of days from now, rounded down, so a date 36 hours ahead gives
 * 1 and one 2 hours past gives -1.
 */
using System;
using System.Globalization;

namespace MELVOLIN.Common.Converter
{
    public class DDayConverter : ValueConverter<DateTime, String>
    {
        protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Math.Floor((value - DateTime.Now).TotalDays).ToString(CultureInfo.InvariantCulture);
        }

        protected override DateTime ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
