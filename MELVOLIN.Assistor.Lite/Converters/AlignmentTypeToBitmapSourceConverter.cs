/*
 * One-way WPF converter that turns an AlignmentType into an icon loaded from the assembly's
 * embedded resources through a pack URI. The nine alignments are numbered 01 to 09 across each row
 * from left to right and then down the rows from top to bottom. Each call creates a new
 * BitmapImage. Null, values of any other type and enum values without a case all produce null.
 * ConvertBack always throws, so bindings must be one-way.
 */
using System;
using System.Windows.Data;
using MELVOLIN.Assistor.Lite.Tools;
using System.Windows.Media.Imaging;

namespace MELVOLIN.Assistor.Lite.Converters
{
	public class AlignmentTypeToBitmapSourceConverter : IValueConverter
	{
		#region IValueConverter members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The type test fails for null as well as for any boxed value of another type.
			if (value is AlignmentType == false) return null;
			var alignmentType = (AlignmentType)value;
			switch (alignmentType)
			{
				// Numbering follows the grid: LeftTop is 01, RightTop is 03, LeftMiddle continues
				// with 04, and RightBottom ends at 09.
				case AlignmentType.LeftTop: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Alignment/align_01.png", UriKind.RelativeOrAbsolute));
				case AlignmentType.CenterTop: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Alignment/align_02.png", UriKind.RelativeOrAbsolute));
				case AlignmentType.RightTop: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Alignment/align_03.png", UriKind.RelativeOrAbsolute));
				case AlignmentType.LeftMiddle: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Alignment/align_04.png", UriKind.RelativeOrAbsolute));
				case AlignmentType.CenterMiddle: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Alignment/align_05.png", UriKind.RelativeOrAbsolute));
				case AlignmentType.RightMiddle: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Alignment/align_06.png", UriKind.RelativeOrAbsolute));
				case AlignmentType.LeftBottom: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Alignment/align_07.png", UriKind.RelativeOrAbsolute));
				case AlignmentType.CenterBottom: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Alignment/align_08.png", UriKind.RelativeOrAbsolute));
				case AlignmentType.RightBottom: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Alignment/align_09.png", UriKind.RelativeOrAbsolute));
				// A numeric AlignmentType value outside the named members reaches this branch and
				// shows no image.
				default: return null;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// There is no mapping from an image back to an alignment.
			throw new NotSupportedException();
		}

		#endregion
	}
}
