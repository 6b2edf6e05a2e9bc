/*
 * Splits an array into consecutive copies: Chunkify steps offsets by size, and BlockCopy copies
 * each slice.
 */
using System;
using System.Collections.Generic;

namespace MELVOLIN.Common.Extension
{
    public static class ArrayExtensions
    {
        public static IEnumerable<T[]> Chunkify<T>(this T[] source, int size)
        {
            for (int i = 0; i < source.Length; i += size)
            {
                yield return source.BlockCopy(i, size);
            }
        }

        public static T[] BlockCopy<T>(this T[] source, int offset, int length)
        {
            // The length is clipped to what remains, so 10 items at offset 8 with length 4 give 2
            // items.
            T[] target = new T[System.Math.Min(source.Length - offset, length)];
            Array.Copy(source, offset, target, 0, target.Length);

            return target;
        }
    }


}
