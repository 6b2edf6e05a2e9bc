/*
 * Converts a Color to text and back, either as a #RRGGBB hex string or, when the parameter is
 * "rgb" in any letter case, as decimal "R, G, B"; alpha is not written and reads back as opaque.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Media;

namespace MELVOLIN.Common.Converter
{
    public class ColorToStringConverter : ValueConverter<Color, string>
    {
        protected override string Convert(Color value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter != null && parameter.ToString().ToLower() == "rgb")
            {
                return string.Format("{0}, {1}, {2}", value.R, value.G, value.B);
            }
            else
            {
                return string.Format("#{0:X2}{1:X2}{2:X2}", value.R, value.G, value.B);
            }
        }

        protected override Color ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string colorvalue = value;

                if (parameter != null && parameter.ToString().ToLower() == "rgb")
                {
                    // Each comma-separated decimal becomes two hex digits, so "255, 128, 0"
                    // becomes "FF8000" and then takes the hex path below.
                    var strArry = value.Split(',').Select(f => int.Parse(f).ToString("X2"));
                    colorvalue = string.Join(string.Empty, strArry);
                }

                // Text shorter than six characters yields Black, as does any parse failure caught
                // below.
                if (colorvalue.Length < 6)
                {
                    return Colors.Black;
                }
                                
                // A leading '#' is stripped and one added back, so "FF8000" and "#FF8000" parse
                // alike.
                return (Color)ColorConverter.ConvertFromString("#" + colorvalue.TrimStart('#'));
            }
            catch
            {
                return Colors.Black;
            }
        }
    }
}
