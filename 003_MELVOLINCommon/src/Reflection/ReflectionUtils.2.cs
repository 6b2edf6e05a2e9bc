using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;

namespace MELVOLIN.Common.Reflection
{
    public static class ReflectionUtils
    {
        /// <summary>
        /// Gets all fields.
        /// </summary>
        /// <param name='type'>
        /// The Type.
        /// </param>
        /// <param name='bindingFlags'>
        /// Binding flags.
        /// </param>
        /// <returns>
        /// A list of the Type's public, private, static, instance and declared-only fields
        /// and the public, private, static, instance and declared-only members from its base types
        /// </returns>
        public static IEnumerable<FieldInfo> GetAllFields(Type type, BindingFlags bindingFlags)
        {
            if (type == typeof(object))
                yield break;

            foreach (FieldInfo fieldInfo in GetAllFields(type.BaseType, bindingFlags))
                yield return fieldInfo;

            foreach (FieldInfo fieldInfo in type.GetFields(bindingFlags | BindingFlags.DeclaredOnly))
                yield return fieldInfo;
        }
        
        /// <summary>
        /// Gets all non-public, static, declared-only fields. Doesn't get the static field of the base classes but gets all the 
        /// 'private' static fields of the base types.
        /// </summary>
        /// <param name='type'>
        /// The Type.
        /// </param>
        /// <returns>
        /// A list of the Type's 'non'static private and 'ALL' static private members including its base types.
        /// </returns>
        public static IEnumerable<FieldInfo> GetSelfAndAllBasePrivateStaticFields(Type type)
        {
            var bindingFlags = BindingFlags.Static | BindingFlags.NonPublic;
            bindingFlags |= BindingFlags.FlattenHierarchy;

            foreach (FieldInfo fieldInfo in GetAllFields(type, bindingFlags))
                yield return fieldInfo;
        }
    }
}
