/*
 * Parses a dictionary body after the caller has consumed <<, reading /name value pairs until >>
 * and removing that terminator, then serves the entries by key and by enumeration. Each value
 * comes from TextEngineNodeBase.Parse, which consumes its text so the loop resumes after it.
 */
namespace MELVOLIN.Common.Photoshop
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    class TextEngineDictionary : TextEngineNode<Dictionary<string, TextEngineNodeBase>>, IEnumerable<KeyValuePair<string, TextEngineNodeBase>>
    {
        /// <summary>
        /// The name must be followed by at least one whitespace character, so /Name&lt;&lt; with no
        /// space between is rejected.
        /// </summary>
        private static readonly Regex nameRegex = new Regex(@"^(/\w+)\s+", RegexOptions.Singleline);

        public TextEngineDictionary(ref string text)
        {
            this.Value = new Dictionary<string, TextEngineNodeBase>();
            text = text.TrimStart();
            bool hasError = text.StartsWith(">>");
            while (!hasError && text.Length > 0)
            {
                var regexMatch = nameRegex.Match(text);
                // Each pair must start with its name; anything else is a parse error, since
                // nothing would be consumed and the loop would not move on.
                if (regexMatch.Success)
                {
                    text = text.Substring(regexMatch.Index + regexMatch.Length);
                    // Keys lose their leading slash, so /Font 3 >> stores key Font with the number
                    // 3; Dictionary.Add throws ArgumentException on a repeated name, failing the
                    // whole parse.
                    this.Value.Add(regexMatch.Groups[1].Value.Substring(1), TextEngineNodeBase.Parse(ref text));
                }
                else
                {
                    throw new Exception("Text " + text + " is not supported dictionary parse errors");
                }

                text = text.TrimStart();
                hasError = text.StartsWith(">>");
            }

            // trim last token.
            if (hasError)
            {
                text = text.Substring(2);
            }
        }

        public TextEngineNodeBase this[string key]
        {
            get
            {
                // A missing key gives null instead of an exception, which TryGetValue relies on to
                // stop at the current node.
                TextEngineNodeBase temp;
                this.Value.TryGetValue(key, out temp);
                return temp;
            }
        }

        #region IEnumerable<KeyValuePair<string,TextEngineNodeBase>> Members

        public IEnumerator<KeyValuePair<string, TextEngineNodeBase>> GetEnumerator()
        {
            return this.Value.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
