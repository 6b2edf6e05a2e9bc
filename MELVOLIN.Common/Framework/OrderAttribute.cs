/*
 * Lets a class carry an integer weight for display order, which GetOrder reads back so callers can
 * sort instances ascending.
 */
using System;
using System.Reflection;

namespace MELVOLIN.Common.Framework
{
    /// <summary>
    /// Specifies the weight determining the display order.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public sealed class OrderAttribute : Attribute
    {
        public OrderAttribute(int index)
        {
            Index = index;
        }

        public int Index { get; private set; }

        /// <summary>
        /// Reads the attribute from target's runtime type, including one inherited from a base
        /// class. Unmarked types get int.MaxValue, so they sort after every marked type. A null
        /// target throws NullReferenceException.
        /// </summary>
        public static int GetOrder(object target)
        {
            var type = target.GetType();

            if (Attribute.IsDefined(type, typeof(OrderAttribute)))
            {
                var attribute = Attribute.GetCustomAttribute(target.GetType(), typeof(OrderAttribute)) as OrderAttribute;

                if (attribute != null)
                {
                    return attribute.Index;
                }
            }

            return int.MaxValue;
        }
    }
}
