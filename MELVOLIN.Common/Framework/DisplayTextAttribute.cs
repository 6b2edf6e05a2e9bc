using System;

namespace MELVOLIN.Common.Framework
{
    /// <summary>
    /// The text shown for an enum member instead of its name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class DisplayTextAttribute : Attribute
    {
        public DisplayTextAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }
}
