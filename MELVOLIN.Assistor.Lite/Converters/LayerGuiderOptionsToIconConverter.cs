/*
 * One-way converter that selects an icon for a measurement option from three enum types: position,
 * size and spacing indicators. Each type has a Both member and two single-axis members, which map
 * to images numbered _01, _02 and _03 in its own file prefix. The value's runtime type picks which
 * switch runs. Null, other types and enum members without a case all return null.
 */
using System;
using System.Windows.Data;
using MELVOLIN.Assistor.Lite.Tools;
using System.Windows.Media.Imaging;

namespace MELVOLIN.Assistor.Lite.Converters
{
	public class LayerGuiderOptionsToIconConverter : IValueConverter
	{
		#region IValueConverter members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The type tests run in order, and null fails all of them, so it falls straight
			// through to the final return.
			if (value is PositionIndicatorType)
			{
				switch ((PositionIndicatorType)value)
				{
					case PositionIndicatorType.Both: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Measure/Option/position_01.png", UriKind.RelativeOrAbsolute));
					case PositionIndicatorType.Horizontal: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Measure/Option/position_02.png", UriKind.RelativeOrAbsolute));
					case PositionIndicatorType.Vertical: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Measure/Option/position_03.png", UriKind.RelativeOrAbsolute));
				}
			}
			else if (value is SizeIndicatorType)
			{
				// Both maps to size_01, Width to size_02 and Height to size_03.
				switch ((SizeIndicatorType)value)
				{
					case SizeIndicatorType.Both: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Measure/Option/size_01.png", UriKind.RelativeOrAbsolute));
					case SizeIndicatorType.Width: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Measure/Option/size_02.png", UriKind.RelativeOrAbsolute));
					case SizeIndicatorType.Height: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Measure/Option/size_03.png", UriKind.RelativeOrAbsolute));
				}
			}
			else if (value is SpacingIndicatorType)
			{
				switch ((SpacingIndicatorType)value)
				{
					// Spacing icons use the distance_ file prefix rather than a name based on
					// spacing.
					case SpacingIndicatorType.Both: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Measure/Option/distance_01.png", UriKind.RelativeOrAbsolute));
					case SpacingIndicatorType.Horizontal: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Measure/Option/distance_02.png", UriKind.RelativeOrAbsolute));
					case SpacingIndicatorType.Vertical: return new BitmapImage(new Uri(@"/MELVOLIN.Assistor.Lite;component/Resources/Measure/Option/distance_03.png", UriKind.RelativeOrAbsolute));
				}
			}

			// The switches have no default case, so an unlisted member of a matched enum type also
			// ends here.
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Option icons cannot be turned back into enum values.
			throw new NotSupportedException();
		}

		#endregion
	}
}
