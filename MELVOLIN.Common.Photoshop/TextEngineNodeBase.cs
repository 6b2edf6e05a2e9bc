/*
 * Parses one value from the front of the text and consumes it through the ref parameter, choosing
 * the node type by its leading token; the array and dictionary constructors call back into Parse
 * for nested values. TryGetValue walks a slash-separated path down the resulting tree.
 */
namespace MELVOLIN.Common.Photoshop
{
    using System;
    using System.Text.RegularExpressions;
    using MELVOLIN.Common.Extension;

    abstract class TextEngineNodeBase
    {
        protected TextEngineNodeBase()
        {
        }

        private static readonly Regex nameRegex = new Regex(@"^(/\w+)\s+", RegexOptions.Singleline);
        private static readonly Regex doubleRegex = new Regex(@"^(-?[\d\.]+)", RegexOptions.Singleline);

        public static TextEngineNodeBase Parse(ref string text)
        {
            text = text.TrimStart();

            // Keywords are tested before names and numbers.
            if (text.StartsWith("true"))
            {
                // The keyword is matched as a prefix only, so trueX yields true and leaves X for
                // the caller.
                text = text.Substring(4);
                return new TextEngineNode<bool>(true);
            }

            if (text.StartsWith("false"))
            {
                text = text.Substring(5);
                return new TextEngineNode<bool>(false);
            }

            if (text.StartsWith("/"))
            {
                Match regexMatch;
                if ((regexMatch = nameRegex.Match(text)).Success)
                {
                    // trim
                    text = text.Substring(regexMatch.Index + regexMatch.Length);
                    // The name must be followed by whitespace; a slash without word characters or
                    // trailing whitespace falls through to the later checks and ends in the
                    // exception at the bottom.
                    return new TextEngineNode<string>(regexMatch.Groups[1].Value.Substring(1));
                }
            }

            if (text.StartsWith("<<"))
            {
                text = text.Substring(2);
                return new TextEngineDictionary(ref text);
            }

            if (text.Length > 0 && text[0] == '(')
            {
                text = text.Substring(1);
                return new TextEngineString(ref text);
            }

            if (text.StartsWith("["))
            {
                text = text.Substring(1);
                return new TextEngineArray(ref text);
            }

            if (text.StartsWith("null"))
            {
                text = text.Substring(4);
                return new TextEngineNullNode();
            }

            // Numbers are the last fallback; the number must start the text.
            var doubleMatch = doubleRegex.Match(text);
            if (doubleMatch.Success)
            {
                text = text.Substring(doubleMatch.Index + doubleMatch.Length);
                // The regex takes digits and dots with an optional minus, so -0.5 ] gives -0.5 and
                // leaves ], while 1.2.3 matches but makes double.Parse throw.
                return new TextEngineNode<double>(double.Parse(doubleMatch.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture));
            }

            throw new Exception("Text " + text + " is not supported root level parse errors");
        }

        public TextEngineNodeBase TryGetValue(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return this;
            }

            var seperatorIndex = key.IndexOf('/');
            var seperate = key;
            var suffixSeperate = string.Empty;
            // Only a slash after the first character splits the path; for Styles/0/Font the first
            // segment is Styles and the rest, 0/Font, is resolved by the child.
            if (seperatorIndex > 0)
            {
                seperate = key.Substring(0, seperatorIndex);
                suffixSeperate = key.Substring(seperatorIndex + 1);
            }

            TextEngineNodeBase item = null;

            if (seperate.IsNumeric() && this is TextEngineArray)
            {
                var array = int.Parse(seperate);
                item = (this as TextEngineArray)[array];
            }
            else if (this is TextEngineDictionary)
            {
                item = (this as TextEngineDictionary)[seperate];
            }

            // A missing segment returns the current node instead of null, so a failed lookup
            // yields the deepest node reached.
            if (item == null)
            {
                return this;
            }

            return item.TryGetValue(suffixSeperate);
        }
    }
}
