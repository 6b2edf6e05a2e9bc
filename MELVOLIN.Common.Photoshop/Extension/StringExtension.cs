namespace MELVOLIN.Common.Photoshop.Extension
{
    /// <summary>
    /// Supporting extension method about string class.
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// Max string of index.
        /// </summary>
        /// <param name="text">string value to be shortened.</param>
        /// <param name="maxLength">Maximum string length to be shortened.</param>
        /// <returns>Shortend string.</returns>
        public static string Max(this string text, int maxLength)
        {
            // Max("abcdef", 3) returns "abc", and shorter strings come back unchanged. A null text
            // throws NullReferenceException, and a negative maxLength makes Substring throw.
            if (text.Length > maxLength)
            {
                return text.Substring(0, maxLength);
            }

            return text;
        }
    }
}
