/*
 * Parses an array body after the caller has consumed [, adding one node per
 * TextEngineNodeBase.Parse call until ] is found and removed, so the ref text then continues after
 * the array.
 */
namespace MELVOLIN.Common.Photoshop
{
    using System;
    using System.Collections.Generic;

    class TextEngineArray : TextEngineNode<List<TextEngineNodeBase>>
    {
        public TextEngineArray(ref string text)
            : base(new List<TextEngineNodeBase>())
        {
            text = text.TrimStart();
            bool hasError = text.StartsWith("]");
            while (!hasError && text.Length > 0)
            {
                this.Value.Add(TextEngineNodeBase.Parse(ref text));
                text = text.TrimStart();
                hasError = text.StartsWith("]");
            }

            if (hasError)
            {
                text = text.Substring(1);
            }
        }

        public TextEngineNodeBase this[int index]
        {
            get
            {
                // Out-of-range indexes give null rather than throwing, so TryGetValue stops at the
                // array.
                if (index >= 0 && index < this.Value.Count)
                {
                    return this.Value[index];
                }

                return null;
            }
        }
    }
}
