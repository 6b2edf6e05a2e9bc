/*
 * Names the ISettingsProvider type a settings class uses; SettingsBase creates it with
 * Activator.CreateInstance, so it needs a public parameterless constructor and applies only to the
 * class that carries it.
 */
using System;

namespace MELVOLIN.Common.Settings
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class SettingsProviderAttribute : Attribute
    {
        private Type _type;
        public SettingsProviderAttribute(Type type)
        {
            SetProviderType(type);
        }
        public Type ProviderType
        {
            get { return _type; }
        }

        private void SetProviderType(Type value)
        {
            _type = value;
        }
    }
}
