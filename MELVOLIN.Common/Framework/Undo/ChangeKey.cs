/*
 * Two-part counterpart of the three-item key, with the same value equality that ChangeSet uses
 * when it matches change keys.
 */
using System;

namespace MELVOLIN.Common.Framework.Undo
{
    public class ChangeKey<T1, T2>
    {
        private T1 item1;
        private T2 item2;

        public ChangeKey(T1 item1, T2 item2)
        {
            this.item1 = item1;
            this.item2 = item2;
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

        /// <summary>
        /// Matches only another ChangeKey&lt;T1, T2&gt; whose items are equal by object.Equals; a
        /// null item equals only null.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null)
            {
                // Only support ourselves for now
                var other = obj as ChangeKey<T1, T2>;
                if (other != null)
                {
                    return object.Equals(item1, other.item1) && object.Equals(item2, other.item2);
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Both items must be non-null here, because GetHashCode is called on each of them.
            return CombineHashCodes(item1.GetHashCode(), item2.GetHashCode());
        }

        public override string ToString()
        {
            return String.Format(System.Globalization.CultureInfo.CurrentCulture, "item1: {0}, item2: {1}", item1, item2);
        }

        /// <summary>
        /// Computes h1 * 33 XOR h2, wrapping on overflow, e.g. h1 = 1 and h2 = 2 give 35.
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
