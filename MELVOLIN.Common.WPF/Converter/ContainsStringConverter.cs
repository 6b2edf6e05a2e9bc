/*
 * Multi-binding converter that reports whether the second bound value, as text, contains the first
 * as a keyword.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace MELVOLIN.Common.Converter
{
    public class ContainsStringConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // At least two values are expected; fewer throw here.
            var keyword = values[0] as string;
            var text = values[1] as string;

            // An empty or null keyword, or a first value that is not a string, matches everything.
            if (string.IsNullOrEmpty(keyword))
            {
                return true;
            }

            // A second value that is not a string never matches, and the match below is
            // case-sensitive.
            if (text == null)
            {
                return false;
            }

            if (text.Contains(keyword))
            {
                return true;
            }
            
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
