/*
 * Base for typed settings: subclass properties read and write a name-to-value dictionary through
 * GetValue and SetValue, with defaults from DefaultValueAttribute. The constructor picks a
 * serializer and provider, taken from class attributes or the static JSON and local-file defaults,
 * then loads stored values when asked to. Load resets to defaults, overlays stored pairs and
 * raises change notifications. Save passes the dictionary to the provider unless a SettingsScope
 * is open, in which case the scope's Dispose decides whether to save or roll back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using MELVOLIN.Common.Extension;

namespace MELVOLIN.Common.Settings
{
    public abstract class SettingsBase : INotifyPropertyChanged
    {
        /// <summary>
        /// SetValue raises events only when both flags are true; Reset and Load clear them while
        /// they rewrite values, so setters called meanwhile fire no events and no auto-save.
        /// </summary>
        private bool _hasDefault;
        private bool _hasChanged;
        /// <summary>
        /// Per-instance choices; when null, the public getters fall back to the static defaults.
        /// </summary>
        private ISettingsProvider _provider;
        private ISettingsSerializer _serializer;
        /// <summary>
        /// Backing delegate for PropertyChanged, updated without locks by the custom accessors
        /// below.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;
        private static ISettingsSerializer _defaultSerializer;
        private static ISettingsProvider _defaultProvider;
        /// <summary>
        /// Keyed by property name as taken from the expression given to GetValue and SetValue; the
        /// provider persists these same keys.
        /// </summary>
        private Dictionary<string, object> _values;
        /// <summary>
        /// Non-null while a scope is open, which makes Save do nothing.
        /// </summary>
        private SettingsScope _settingsScope;

        /// <summary>
        /// Every settings class without its own attribute or override shares these two instances.
        /// </summary>
        static SettingsBase()
        {
            DefaultSerializer = new JsonSettingsSerializer();
            DefaultProvider = new LocalFileSettingsProvider();
        }

        public SettingsBase(bool autoLoad)
        {
            Values = new Dictionary<string, object>();

            // Serializer and provider must exist before Load, which reads through both.
            Initialize();

            // Without loading, both flags start true, so the first setter call already raises
            // PropertyChanged and honours AutoSave.
            if (autoLoad)
                Load();
            else
                _hasDefault = _hasChanged = true;
        }

        public static ISettingsSerializer DefaultSerializer
        {
            get { return _defaultSerializer; }
            private set { _defaultSerializer = value; }
        }

        public static ISettingsProvider DefaultProvider
        {
            get { return _defaultProvider; }
            private set { _defaultProvider = value; }
        }

        public Dictionary<string, object> Values
        {
            get { return _values; }
            private set { _values = value; }
        }

        public ISettingsSerializer Serializer
        {
            // A null from OnCreateSerializer, as when the attribute names a type that does not
            // implement the interface, lands here and falls back to the default.
            get { return _serializer ?? DefaultSerializer; }
            private set { _serializer = value; }
        }
        public ISettingsProvider Provider
        {
            get { return _provider ?? DefaultProvider; }
            private set { _provider = value; }
        }

        public SettingsScope SettingsScope
        {
            get { return _settingsScope; }
            internal set { _settingsScope = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler oldValue;
                PropertyChangedEventHandler newValue;
                // Retries until no other thread replaced the delegate between the read and the
                // swap, so concurrent subscriptions are not lost.
                do
                {
                    oldValue = _propertyChanged;
                    newValue = (PropertyChangedEventHandler)Delegate.Combine(oldValue, value);
                } while (oldValue != System.Threading.Interlocked.CompareExchange(ref _propertyChanged, newValue, oldValue));
            }
            remove
            {
                PropertyChangedEventHandler oldValue;
                PropertyChangedEventHandler newValue;
                do
                {
                    oldValue = _propertyChanged;
                    newValue = (PropertyChangedEventHandler)Delegate.Remove(oldValue, value);
                } while (oldValue != System.Threading.Interlocked.CompareExchange(ref _propertyChanged, newValue, oldValue));
            }
        }

        /// <summary>
        /// Runs from the base constructor, so overrides of the two hooks execute before a derived
        /// constructor's body.
        /// </summary>
        private void Initialize()
        {
            Serializer = OnCreateSerializer();
            Provider = OnCreateProvider();
        }

        protected virtual ISettingsSerializer OnCreateSerializer()
        {
            // The attribute is declared with Inherited = false, so only an attribute on the
            // concrete class counts; the type needs a public parameterless constructor for
            // Activator.
            var attribute = Attribute.GetCustomAttribute(GetType(), typeof(SettingsSerializerAttribute)) as SettingsSerializerAttribute;
            if (attribute != null)
                return Activator.CreateInstance(attribute.SerializerType) as ISettingsSerializer;
            return DefaultSerializer;
        }

        protected virtual ISettingsProvider OnCreateProvider()
        {
            var attribute = Attribute.GetCustomAttribute(GetType(), typeof(SettingsProviderAttribute)) as SettingsProviderAttribute;
            if (attribute != null)
                return Activator.CreateInstance(attribute.ProviderType) as ISettingsProvider;
            return DefaultProvider;
        }

        /// <summary>
        /// Empties Values, then assigns each DefaultValueAttribute value through the property's own
        /// setter, so defaults end up stored; properties without the attribute stay absent and read
        /// as default(T).
        /// </summary>
        public void Reset()
        {
            _hasDefault = false;
            Values.Clear();
            var props = GetType().GetProperties();
            foreach (var pi in props)
            {
                // Skips this class's own public properties such as Values and Provider, which are
                // not settings.
                if (pi.DeclaringType == typeof(SettingsBase))
                    continue;
                var attr = Attribute.GetCustomAttribute(pi, typeof(DefaultValueAttribute)) as DefaultValueAttribute;
                if (attr != null)
                    pi.SetValue(this, attr.Value, null);
            }
            _hasDefault = true;
        }
        /// <summary>
        /// If a scope is already open it is returned as is, and the new saveWhenFinished is
        /// ignored.
        /// </summary>
        public SettingsScope OpenScope(bool saveWhenFinished = true)
        {
            SettingsScope = SettingsScope ?? new SettingsScope(this, saveWhenFinished);
            return SettingsScope;
        }


        /// <summary>
        /// Order of precedence: stored value, then the default when it is of type T, then
        /// default(T). A stored value of another type, as JSON gives numbers, is converted to T.
        /// </summary>
        protected T GetValue<T>(Expression<Func<T>> expression)
        {
            MemberInfo memberInfo = GetMemberInfo(expression);
            DefaultValueAttribute attribute = memberInfo.GetAttribute<DefaultValueAttribute>(true);
            // A stored entry wins even when it equals the default, since SetValue and Reset write
            // into Values.
            if(Values.TryGetValue(memberInfo.Name, out var value))
            {
                if (value is T || value == null)
                    return (T)value;
                // Example: JSON gives int 5 for a double property, so Convert.ChangeType yields
                // 5.0; an enum stored as its number 2 goes through Enum.ToObject.
                return (T)(typeof(T).IsEnum ? Enum.ToObject(typeof(T), value) : Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture));
            }
            
            // The default must already be of type T: DefaultValue(1) on a double property is an
            // int, so this is skipped and 0.0 is returned.
            if (attribute != null && attribute.Value is T)
                return (T)attribute.Value;

            return default(T);
        }

        protected void SetValue<T>(Expression<Func<T>> expression, T value)
        {
            MemberInfo memberInfo = GetMemberInfo(expression);
            // The old value comes through GetValue, so it includes the default when nothing is
            // stored yet.
            var old = GetValue(expression);
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            // The value is stored before the comparison, so even an unchanged value is written
            // into Values.
            Values[memberInfo.Name] = value;
            // Only a different hash code counts as a change: setting 3 over a stored 3 raises
            // nothing.
            if (comparer.GetHashCode(old) == comparer.GetHashCode(value))
                return;

            // False during Reset and Load, which keeps their setter calls from notifying or
            // auto-saving.
            if (_hasDefault && _hasChanged)
                OnPropertyChanged(memberInfo, old, value);
        }

        protected virtual void OnPropertyChanged<T>(MemberInfo propertyName, T oldValue, T newValue)
        {
            OnRaisePropertyChanged(propertyName.Name);

            // Checked with inherit false, so the attribute must sit on the property as declared;
            // Save is still skipped while a scope is open.
            if (propertyName.IsDefined(typeof(AutoSaveAttribute), false))
                Save();
        }

        /// <summary>
        /// Raises directly, without the flag checks; Load uses this for every stored key.
        /// </summary>
        protected void OnRaisePropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Expects a plain member access such as () =&gt; Name; any other expression body yields
        /// null.
        /// </summary>
        private static MemberInfo GetMemberInfo<TT>(Expression<Func<TT>> expression)
        {
            var body = expression.Body as MemberExpression;
            if (body == null)
                return null;
            return body.Member;
        }
        public void Save()
        {
            // While a scope is open the write is left to that scope's Dispose.
            if(SettingsScope != null)
                return;

            Provider.Save(this, Values);
        }
        /// <summary>
        /// With the stream providers and the JSON serializer, a missing or unreadable store gives
        /// an empty dictionary, leaving only the defaults.
        /// </summary>
        public void Load()
        {
            IDictionary<string, object> values = Provider.Load(this);
            Load(values);
        }

        public void Load(IEnumerable<KeyValuePair<string, object>> values)
        {
            // Cleared first so that Reset's setter calls raise nothing and auto-save nothing.
            _hasChanged = false;
            Reset();
            foreach (var keyValuePair in values)
            {
                // Values are stored as loaded, without conversion; GetValue converts them to the
                // property type when read.
                Values[keyValuePair.Key] = keyValuePair.Value;
                // Raised for every loaded key, including keys that match no property.
                OnRaisePropertyChanged(keyValuePair.Key);
            }
            _hasChanged = true;
        }
    }
}
