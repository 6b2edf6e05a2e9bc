/*
 * Turns an alignment value into a corner reference-point image for one-way WPF binding, building a
 * new BitmapImage from a pack URI on every call.
 */
using System;
using System.Windows.Data;
using MELVOLIN.Assistor.Lite.Tools;
using System.Windows.Media.Imaging;

namespace MELVOLIN.Assistor.Lite.Converters
{
	/// <summary>
	/// Only the four corner alignments have a reference-point icon. Centre and edge alignments, and
	/// values that are not an AlignmentType, return null.
	/// </summary>
	public class AlignmentTypeToReferencePointBitmapSourceConverter : IValueConverter
	{
		#region IValueConverter members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The type test comes before the cast, so null or any other type returns null instead
			// of throwing.
			if (value is AlignmentType == false) return null;
			var alignmentType = (AlignmentType)value;
			switch (alignmentType)
			{
				// These URIs resolve inside the named assembly, so the four images must be built
				// into it as resources.
				case AlignmentType.LeftTop: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Alignment/top_left.png", UriKind.RelativeOrAbsolute));
				case AlignmentType.RightTop: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Alignment/top_right.png", UriKind.RelativeOrAbsolute));
				case AlignmentType.LeftBottom: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Alignment/bottom_left.png", UriKind.RelativeOrAbsolute));
				case AlignmentType.RightBottom: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Alignment/bottom_right.png", UriKind.RelativeOrAbsolute));
				default: return null;
			}
		}

		/// <summary>
		/// Bindings using this converter must stay one-way, because any value pushed back from the
		/// target ends here with an exception.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
