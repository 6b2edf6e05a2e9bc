/*
 * Immutable three-part key with value equality. When ChangeSet consolidates changes, this equality
 * lets it find an earlier change with the same key and merge into it instead of adding another.
 */
using System;

namespace MELVOLIN.Common.Framework.Undo
{
    public class ChangeKey<T1, T2, T3>
    {
        private T1 item1;
        private T2 item2;
        private T3 item3;

        public ChangeKey(T1 item1, T2 item2, T3 item3)
        {
            this.item1 = item1;
            this.item2 = item2;
            this.item3 = item3;
        }

        public T1 Item1
        {
            get
            {
                return item1;
            }
        }

        public T2 Item2
        {
            get
            {
                return item2;
            }
        }

        public T3 Item3
        {
            get
            {
                return item3;
            }
        }

        /// <summary>
        /// Equal only to another ChangeKey with the same type arguments whose three items all match
        /// under object.Equals, so a null item compares equal only to null.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null)
            {
                // Only support ourselves for now
                var other = obj as ChangeKey<T1, T2, T3>;
                if (other != null)
                {
                    return object.Equals(item1, other.item1) && object.Equals(item2, other.item2) && object.Equals(item3, other.item3);
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Each item's GetHashCode is called directly, so hashing needs all three items to be
            // non-null.
            return CombineHashCodes(item1.GetHashCode(), CombineHashCodes(item2.GetHashCode(), item3.GetHashCode()));
        }

        public override string ToString()
        {
            return String.Format(System.Globalization.CultureInfo.CurrentCulture, "item1: {0}, item2: {1}, item3: {2}", item1, item2, item3);
        }

        /// <summary>
        /// Multiplies h1 by 33 through shift-and-add, then XORs h2, wrapping on overflow; for
        /// example, h1 = 1 and h2 = 2 give 33 ^ 2 = 35.
        /// </summary>
        internal static int CombineHashCodes(int h1, int h2)
        {
            unchecked
            {
                return ((h1 << 5) + h1) ^ h2;
            }
        }

    }
}
