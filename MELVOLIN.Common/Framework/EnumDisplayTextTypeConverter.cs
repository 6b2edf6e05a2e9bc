/*
 * The converter is picked for an enum type and checks the DisplayTextAttribute before any
 * name-based handling. When no attribute text applies, both directions defer to EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using MELVOLIN.Common.Extension;

namespace MELVOLIN.Common.Framework
{
    /// <summary>
    /// Converts enum members to and from their DisplayText, or their name when they have none.
    /// </summary>
    public class EnumDisplayTextTypeConverter : EnumConverter
    {
        public EnumDisplayTextTypeConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && value.GetType() == EnumType)
            {
                // value.ToString() gives a field name only for a single defined member; combined
                // flags or an undefined number give no field, so the base converter handles them.
                var field = EnumType.GetField(value.ToString());
                var attribute = field == null ? null : field.GetAttribute<DisplayTextAttribute>(false);
                if (attribute != null) return attribute.Text;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Fields come in reflection order, so if two members share a display text, the first
            // one returned wins.
            foreach (var field in EnumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var attribute = field.GetAttribute<DisplayTextAttribute>(false);
                // The match is exact and case-sensitive, and a value that is not a string never
                // matches. For example, "width & height" falls through to the base converter.
                if (attribute != null && attribute.Text == value as string) return field.GetValue(null);
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
