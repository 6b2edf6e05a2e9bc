/*
 * Finds the calling method and raises other objects' events from outside them. A DynamicMethod
 * built once in the static constructor calls the runtime's non-public
 * RuntimeMethodHandle.GetMethodBase with a by-ref int, and GetCallerMethod and GetCallerProperty
 * go through it, the latter using the setter cache of GetProperty. The event helpers read the
 * delegate field that backs an event and invoke each subscriber by reflection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace MELVOLIN.Common.Reflection
{
    public static partial class ReflectionUtils
    {
        private delegate MethodBase CallerMethodResolver(ref int p0);
        private static readonly CallerMethodResolver callerMethodResolver;

        static ReflectionUtils()
        {
            callerMethodResolver = InitializeGetCallerMethod();
        }

        static CallerMethodResolver InitializeGetCallerMethod()
        {

            var jitHelperType = typeof(MethodInfo).Assembly.GetType("System.RuntimeMethodHandle");
            var getMethodBaseMethodInfo = jitHelperType.GetMethod("GetMethodBase", BindingFlags.Static | BindingFlags.NonPublic);

            // restrictedSkipVisibility lets the emitted body call the non-public method; the body
            // only forwards the by-ref argument and returns the result.
            var dynamicMethod = new DynamicMethod("GetCallerMethod", typeof(MethodBase), new[] { typeof(int).MakeByRefType() }, restrictedSkipVisibility: true);
            var generator = dynamicMethod.GetILGenerator();

            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Call, getMethodBaseMethodInfo);
            generator.Emit(OpCodes.Ret);
            var result = dynamicMethod.CreateDelegate(typeof(CallerMethodResolver));
            return (CallerMethodResolver)result;

        }



        public static MethodBase GetCallerMethod(ref int referenceValue)
        {
            return callerMethodResolver(ref referenceValue);
        }

        [Obsolete("Release mode is not work")]
        public static PropertyInfo GetCallerProperty(ref int referenceValue)
        {
            var method = GetCallerMethod(ref referenceValue);
            // The method is matched only against property setters, so a property is found only
            // when this is called from inside its setter.
            var prop = method.GetProperty();
            return prop;
        }

        public static IEnumerable<FieldInfo> GetAllFields(this Type type, BindingFlags flags)
        {
            // Walks up through each base type, because GetFields does not return private fields
            // declared on base classes.
            while (type != null)
            {
                foreach (var field in type.GetFields(flags))
                    yield return field;

                type = type.BaseType;
            }
        }

        static FieldInfo propertyChangedField = null;
        public static void RaiseOnPropertyChangedEvent(this INotifyPropertyChanged source, string propertyName)
        {
            // The cached field is reused while the source is an instance of its declaring type,
            // subclasses included; a source of another type triggers a fresh search of its
            // hierarchy.
            if (propertyChangedField == null || !propertyChangedField.DeclaringType.IsInstanceOfType(source))
            {
                propertyChangedField = (from field in source.GetType().GetAllFields(BindingFlags.Instance | BindingFlags.NonPublic)
                                        where field.Name == "PropertyChanged"
                                        select field).FirstOrDefault();
            }

            var eventHandlers = propertyChangedField.GetValue(source) as MulticastDelegate;
            if (eventHandlers != null)
            {
                foreach (var handler in eventHandlers.GetInvocationList())
                {
                    // Handlers run one by one through MethodInfo.Invoke, so an exception from a
                    // handler arrives wrapped in TargetInvocationException and the remaining
                    // handlers are not called.
                    handler.Method.Invoke(handler.Target, new object[] { source, new PropertyChangedEventArgs(propertyName) });
                }
            }

        }

        public static void RaiseEvent<TEventArgs>(this object source, string eventName, TEventArgs eventArgs) where TEventArgs : EventArgs
        {
            var sourceType = source.GetType();
            var eventInfo = sourceType.GetEvent(eventName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            // A private field declared in a base class is not found here, and the method then
            // returns without raising anything.
            var privateEventHandlerField = source.GetType().GetField(eventName, BindingFlags.Instance | BindingFlags.NonPublic);
            if (privateEventHandlerField == null) return;

            var eventHandlers = privateEventHandlerField.GetValue(source) as MulticastDelegate;
            if (eventHandlers != null)
            {
                foreach (var handler in eventHandlers.GetInvocationList())
                {
                    handler.Method.Invoke(handler.Target, new object[] { source, eventArgs });
                }
            }
        }
    }
}
