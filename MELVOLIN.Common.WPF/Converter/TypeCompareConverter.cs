/*
 * Yields true when the bound value is an instance of the Type given as the parameter, with derived
 * types and implemented interfaces included.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MELVOLIN.Common.Converter
{
    public class TypeCompareConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or parameter, or a parameter that is not a Type, yields false.
            if (value == null || parameter == null)
            {
                return false;
            }

            var type = parameter as Type;

            return type != null && type.IsInstanceOfType(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
