/*
 * Reflection helpers. GetProperty maps a property's setter method back to its PropertyInfo,
 * caching the mapping per declaring type, and GetPropertiesFromAttribute filters a type's public
 * properties by an attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MELVOLIN.Common.Reflection
{
    public static class MemberInfoExtensions
    {
        /// <summary>
        /// For each declaring type, maps every property setter, public or not, to its property; a
        /// type's entry is filled completely the first time it is seen.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<MethodBase, PropertyInfo>> _properties;
        static MemberInfoExtensions()
        {
            _properties = new Dictionary<Type, Dictionary<MethodBase, PropertyInfo>>();
        }

        public static PropertyInfo GetProperty(this MethodBase methodBase)
        {
            var declType = methodBase.DeclaringType;
            if (declType == null)
            {
                return null;
            }

            PropertyInfo property = null;
            Dictionary<MethodBase, PropertyInfo> dictionary;
            // Once a type is cached, a method that is not one of its setters, such as a getter,
            // yields null straight from this lookup.
            if (_properties.TryGetValue(declType, out dictionary))
            {
                if (dictionary.TryGetValue(methodBase, out property))
                {
                    return property;
                }
            }
            else
            {
                dictionary = new Dictionary<MethodBase, PropertyInfo>();
                _properties.Add(declType, dictionary);

                // Only instance properties that have a setter are indexed, so getters and static
                // properties never resolve to a property.
                foreach (var pInfo in declType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                {
                    var method = pInfo.GetSetMethod(true);
                    if (method == null) continue;
                    if (method == methodBase)
                    {
                        property = pInfo;
                    }
                    dictionary.Add(method, pInfo);
                }
            }

            return property;
        }

        public static IEnumerable<PropertyInfo> GetPropertiesFromAttribute<T>(this Type type) where T : Attribute
        {
            if (type == null) throw new ArgumentNullException(nameof(type));

            // With inherit set to true, Attribute.IsDefined also matches an attribute declared on
            // an overridden base property.
            return type.GetProperties().Where(pi => Attribute.IsDefined(pi, typeof (T), true));
        }


    }
}
