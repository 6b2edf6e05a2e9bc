/*
 * Names the ISettingsSerializer type a settings class uses; SettingsBase creates it with
 * Activator.CreateInstance, so it needs a public parameterless constructor and applies only to the
 * class that carries it.
 */
using System;

namespace MELVOLIN.Common.Settings
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class SettingsSerializerAttribute : Attribute
    {
        private Type _type;

        public SettingsSerializerAttribute(Type type)
        {
            SetSerializerType(type);
        }

        public Type SerializerType
        {
            get { return _type; }
        }

        private void SetSerializerType(Type value)
        {
            _type = value;
        }
    }
}
