/*
 * Contract for converting values to and from a stated compatibility type.
 */
using System;

namespace MELVOLIN.Common.Framework.Compatibility
{
    public interface ICompatibilityTypeConverter
    {
        Type CompatibilityType { get; }
        object ConvertTo(object value);
        object ConvertFrom(object value);
    }
}
