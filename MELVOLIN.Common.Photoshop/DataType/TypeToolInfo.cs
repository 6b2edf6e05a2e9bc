/*
 * Collects the font names used by a text layer's type tool data. Each item tagged "TxtD" in the
 * setting's text data is decoded as ASCII, parsed into a text-engine node tree, and its "Font"
 * entry is added to Fonts, so there is one entry per item and duplicates are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MELVOLIN.Common.Photoshop.Extension;

namespace MELVOLIN.Common.Photoshop.DataType
{
    /// <summary>
    /// Type tool information data.
    /// </summary>
    public class TypeToolInfo
    {
        private List<string> _fonts;

        #region Public Properties
        /// <summary>
        /// Using font names list.
        /// </summary>
        public List<string> Fonts
        {
            get { return _fonts; }
            set { _fonts = value; }
        }
        #endregion

        #region Public Methods
        internal TypeToolInfo(_TypeToolObjectSetting data)
        {
            ExtractUsingFonts(data);
        }
        #endregion

        internal void ExtractUsingFonts(_TypeToolObjectSetting data)
        {
            // A fresh list is made on each call, so a repeated call replaces earlier results
            // instead of appending to them.
            Fonts = new List<string>();

            var items = data.TextData.Items;
            var targets = items.Where(n => n.Type == "TxtD");

            foreach (var target in targets)
            {
                var text = Encoding.ASCII.GetString(target.Data as byte[]);
                var node = TextEngineNodeBase.Parse(ref text);

                var fonts = node.TryGetValue("Font") as TextEngineString;

                Fonts.Add(fonts.Value);
            }
        }
    }
}
