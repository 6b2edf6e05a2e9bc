/*
 * Typed converter built on ValueConverter<LayerGuiderColor, Brush> that turns each named guide
 * colour into a new opaque SolidColorBrush. Any value without a case gives the shared Transparent
 * brush, and ConvertBack always throws.
 */
using System;
using System.Windows.Media;
using MELVOLIN.Assistor.Lite.Tools;
using MELVOLIN.Common.Converter;

namespace MELVOLIN.Assistor.Lite.Converters
{
	public class LayerGuiderColorToBrushConverter : ValueConverter<LayerGuiderColor, Brush>
	{
		protected override Brush Convert(LayerGuiderColor value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			switch (value)
			{
				// All brushes use alpha 255, so they are fully opaque, and the other three
				// arguments are the red, green and blue channels from 0 to 255.
				case LayerGuiderColor.Red: return new SolidColorBrush(Color.FromArgb(255, 248, 48, 48));
				case LayerGuiderColor.Orange: return new SolidColorBrush(Color.FromArgb(255, 255, 161, 40));
				case LayerGuiderColor.Green: return new SolidColorBrush(Color.FromArgb(255, 168, 246, 17));
				case LayerGuiderColor.Blue: return new SolidColorBrush(Color.FromArgb(255, 54, 196, 255));
				case LayerGuiderColor.Purple: return new SolidColorBrush(Color.FromArgb(255, 180, 0, 255));
				case LayerGuiderColor.Magenta: return new SolidColorBrush(Color.FromArgb(255, 255, 0, 156));
				case LayerGuiderColor.White: return new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
				case LayerGuiderColor.Black: return new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
				// An unmapped value draws nothing instead of raising an error.
				default: return Brushes.Transparent;
			}
		}

		protected override LayerGuiderColor ConvertBack(Brush value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
