using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;

namespace MELVOLIN.Common.Reflection
{
    public static partial class ReflectionUtils
    {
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
