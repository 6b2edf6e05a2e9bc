using System;
using System.Globalization;
using System.Windows.Data;

namespace MELVOLIN.Common.Converter
{
    public class LocalizedDateConverter : ValueConverter<DateTime, string>, IValueConverter
    {
        protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
        {
            // we can't user en-US => 4/8/2014
            // we can't user zh-TW => 2014/4/8
            // I think this format is universal: yyyy-M-dd
            return value.ToString(@"yyyy-M-dd", culture);
        }

        protected override DateTime ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime temp;

            // Text that cannot be parsed leaves temp at DateTime.MinValue, and that value is
            // returned. Parsing uses the current culture, not culture.
            DateTime.TryParse(value, out temp);

            return temp;
        }

        /// <summary>
        /// Text that cannot be parsed leaves the source as it is instead of writing MinValue.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime temp;
            if (!DateTime.TryParse(value as string, out temp))
                return Binding.DoNothing;

            return ConvertBack((string)value, targetType, parameter, culture);
        }
    }
}
