using System;
using System.Linq;
using System.Text;
using System.Drawing;

namespace MELVOLIN.Common.Photoshop.DataType
{
    /// <summary>
    /// Font data of text layer, corresponding to 'FontSet' descriptor item.
    /// </summary>
    public class FontInfo
    {
        /// <summary>
        /// Initializes a new instance of FontInfo class.
        /// </summary>
        internal FontInfo()
        { }
    
        /// <summary>
        /// Gets the family family of font.
        /// </summary>
        public string FontFamily { get; internal set; }

        /// <summary>
        /// Gets the size of font.
        /// </summary>
        public double Size { get; internal set; }

        /// <summary>
        /// Gets whether the font is bold.
        /// </summary>
        public bool Bold { get; internal set; }

        /// <summary>
        /// Gets whether the font is italic.
        /// </summary>
        public bool Italic { get; internal set; }

        /// <summary>
        /// Gets whether the font has line through it.
        /// </summary>
        public bool Strikethrough { get; internal set; }

        /// <summary>
        /// Gets whether the font is underline.
        /// </summary>
        public bool Underline { get; internal set; }

        /// <summary>
        /// Gets the fill color of font.
        /// </summary>
        public System.Drawing.Color FillColor { get; internal set; }

        /// <summary>
        /// Gets the resolution of text layer.
        /// </summary>
        public int Resolution { get; internal set; }

        /// <summary>
        /// Returns a string that represents the current FontInfo.
        /// </summary>
        /// <returns>String that represents the FontInfo.</returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // The heading and the size line each end with a line break.
            builder.Append(string.Format(" ***** Font Information ***** {0}{1}", FontFamily, Environment.NewLine));
            builder.Append(string.Format("Font : {0}, Color : {1}{2}", Size, FillColor.ToArgb(), Environment.NewLine));
            // Style names are appended without separators, such as "BoldItalic".
            if (Bold)
                builder.Append("Bold");
            if (Italic)
                builder.Append("Italic");
            if (Strikethrough)
                builder.Append("Strike");
            if (Underline)
                builder.Append("Underline");
            return builder.ToString();
        }

        /// <summary>
        /// Resolution is not compared, so fonts that differ only in resolution are equal.
        /// GetHashCode is built from the compared values to match.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Also false for null.
            if (!(obj is FontInfo))
                return false;

            FontInfo f = obj as FontInfo;
            if ((FontFamily == f.FontFamily) &&
                (Size == f.Size) &&
                (Bold == f.Bold) &&
                (Italic == f.Italic) &&
                (Strikethrough == f.Strikethrough) &&
                (Underline == f.Underline) &&
                FillColor.Equals(f.FillColor))
                return true;

            return false;
        }

        public override int GetHashCode()
        {
            return (FontFamily ?? string.Empty).GetHashCode() ^ Size.GetHashCode() ^ FillColor.GetHashCode()
                ^ (Bold ? 1 : 0) ^ (Italic ? 2 : 0) ^ (Strikethrough ? 4 : 0) ^ (Underline ? 8 : 0);
        }
    }
}
