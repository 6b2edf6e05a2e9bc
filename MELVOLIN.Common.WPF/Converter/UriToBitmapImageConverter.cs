/*
 * Loads a BitmapImage from a relative or absolute URI string, and gives back the image's UriSource
 * as text when converting back.
 */
using System;
using System.Globalization;
using System.Windows.Media.Imaging;

namespace MELVOLIN.Common.Converter
{
    public class UriToBitmapImageConverter : ValueConverter<string, BitmapImage>
    {
        protected override BitmapImage Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // A malformed URI string throws here, and the base class then returns its fallback,
            // null.
            return new BitmapImage(new Uri(value, UriKind.RelativeOrAbsolute));
        }

        protected override string ConvertBack(BitmapImage value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.UriSource.ToString();
        }
    }
}
