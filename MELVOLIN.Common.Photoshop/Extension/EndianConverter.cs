using System;
using System.Linq;
using System.Text;

namespace MELVOLIN.Common.Photoshop.Extension
{
    /// <summary>
    /// Byte order is reversed whatever the host order, so converting twice gives back the original
    /// value.
    /// </summary>
    public static class EndianConverter
    {
        /// <summary>
        /// Convert endian bytes.
        /// </summary>
        /// <param name="n">int value for converting.</param>
        /// <returns>Converting value.</returns>
        public static int ConvertEndian(this int n)
        {
            // For example, 1 (bytes 01 00 00 00 on a little-endian host) becomes 16777216.
            return BitConverter.ToInt32(BitConverter.GetBytes(n).Reverse().ToArray(), 0);
        }

        /// <summary>
        /// Convert endian bytes.
        /// </summary>
        /// <param name="n">short value for converting.</param>
        /// <returns>converting vlaue</returns>
        public static short ConvertEndian(this short n)
        {
            // For example, 0x0102 (258) becomes 0x0201 (513).
            return BitConverter.ToInt16(BitConverter.GetBytes(n).Reverse().ToArray(), 0);
        }

        /// <summary>
        /// Convert endian bytes.
        /// </summary>
        /// <param name="n">ushort value for convering.</param>
        /// <returns>converting value</returns>
        public static ushort ConvertEndian(this ushort n)
        {
            return BitConverter.ToUInt16(BitConverter.GetBytes(n).Reverse().ToArray(), 0);
        }

        /// <summary>
        /// Convert endian bytes.
        /// </summary>
        /// <param name="n">double value for converting.</param>
        /// <returns>converting value</returns>
        public static double ConvertEndian(this double n)
        {
            // All eight bytes are reversed as one block, so the result only makes sense as a
            // byte-swapped wire value.
            return BitConverter.ToDouble(BitConverter.GetBytes(n).Reverse().ToArray(), 0);
        }

        /// <summary>
        /// Convert endian bytes.
        /// </summary>
        /// <param name="n">long value for converting.</param>
        /// <returns>converting value</returns>
        public static long ConvertEndian(this long n)
        {
            return BitConverter.ToInt64(BitConverter.GetBytes(n).Reverse().ToArray(), 0);
        }
    }
}
