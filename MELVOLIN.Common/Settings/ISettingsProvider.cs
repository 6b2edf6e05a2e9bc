/*
 * Storage backend that loads and saves a settings object's name-to-value dictionary.
 */
using System.Collections.Generic;

namespace MELVOLIN.Common.Settings
{
    public interface ISettingsProvider
    {
        IDictionary<string, object> Load(SettingsBase settings);
        void Save(SettingsBase settings, IDictionary<string, object> values);
    }
}
