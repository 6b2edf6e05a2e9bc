/*
 * Two text helpers: an MD5 digest of a string, and a StringBuilder AppendLine that formats its
 * arguments before it ends the line.
 */
using System.Security.Cryptography;
using System.Text;

namespace MELVOLIN.Common.Extension
{
    public static class StringExtensions
    {
        /// <summary>
        /// The MD5 hash of the UTF-8 bytes, as lower-case hex.
        /// </summary>
        public static string GetMD5Hash(this string value)
        {
            using (var md5 = MD5.Create())
            {
                var hash = new StringBuilder();
                foreach (var b in md5.ComputeHash(Encoding.UTF8.GetBytes(value)))
                {
                    // The x2 format pads each byte to two digits, so 0x0a becomes 0a and the
                    // 16-byte digest always gives 32 characters.
                    hash.Append(b.ToString("x2"));
                }
                return hash.ToString();
            }
        }

        public static StringBuilder AppendLine(this StringBuilder builder, string format, params object[] args)
        {
            // AppendFormat uses composite formatting, so literal braces in format must be doubled.
            return builder.AppendFormat(format, args).AppendLine();
        }
    }
}
