/*
 * Multi-value converter that formats a layer's position and size as two lines of text. It expects
 * the layer first, the collection of selected layers second and a bool third; when that bool is
 * true, the position is measured from the top-left corner of the selection. Missing, mistyped or
 * failing inputs give an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using MELVOLIN.Common.Photoshop.Script;

namespace MELVOLIN.Assistor.Lite.Converters
{
	public class LayerToBoundsConverter : IMultiValueConverter
	{
		#region IMultiValueConverter members

		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				if (values.Length < 3) return string.Empty;
				Layer layer = values[0] as Layer;
				IEnumerable<Layer> selectedLayers = values[1] as IEnumerable<Layer>;
				// A non-bool third value, such as an unset binding value, makes this cast throw,
				// and the catch below turns that into an empty string.
				bool isRelativeLocation = (bool)values[2];
				if (layer == null || selectedLayers == null)
				{
					return string.Empty;
				}

				// Each (int) cast truncates toward zero, and width and height are taken from the
				// difference of the double edges before truncating.
				int x = (int)layer.Left, y = (int)layer.Top, width = (int)(layer.Right - layer.Left), height = (int)(layer.Bottom - layer.Top);

				if (isRelativeLocation == true)
				{
					// Example: a layer at Left 120, Top 80 whose selection has minimum Left 100
					// and Top 50 shows X 20, Y 30. An empty selection makes Min throw, which gives
					// an empty string.
					int left = (int)selectedLayers.Min(l => l.Left);
					int top = (int)selectedLayers.Min(l => l.Top);
					x -= left;
					y -= top;
				}

				// The output has two lines, with X and Y first and W and H below them.
				return string.Format("X : {0}, Y : {1}\nW: {2}, H:{3}", x, y, width, height);
			}
			catch (Exception)
			{
				return string.Empty;
			}
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
