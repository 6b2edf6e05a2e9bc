using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Media.Imaging;
using MELVOLIN.Common.Converter;
using MELVOLIN.Common.Extension;

namespace MELVOLIN.Assistor.Lite.Converters
{
	/// <summary>
	/// Shows a GDI+ bitmap, such as a nine-patch's Source, in an Image.
	/// </summary>
	public class BitmapToBitmapSourceConverter : ValueConverter<Bitmap, BitmapSource>
	{
		protected override BitmapSource Convert(Bitmap value, Type targetType, object parameter, CultureInfo culture)
		{
			return value.ToBitmapSource();
		}

		protected override Bitmap ConvertBack(BitmapSource value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
