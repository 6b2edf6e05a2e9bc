/*
 * Lower-cases string values for display using the current culture, not the culture argument;
 * ConvertBack returns Binding.DoNothing, so edits never reach the source.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MELVOLIN.Common.Converter
{
    public class ToLowerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string stringValue = value as string;

            // Non-string values, null included, pass through unchanged.
            if (stringValue == null)
            {
                return value;
            }

            return stringValue.ToLower();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
