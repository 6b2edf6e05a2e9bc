/*
 * Declares key-based settings storage for boolean and string values with caller-supplied
 * fallbacks, a presence check and a Save method.
 */
using MELVOLIN.Common.Framework;

namespace MELVOLIN.Assistor.Lite
{
    public interface ISettingContext : IContext, IContextInitializer
    {
        bool GetBoolean(string key, bool defaultValue = false);
        string GetString(string key, string defaultValue = "");
        void Save();
        void SetBoolean(string key, bool value);
        void SetString(string key, string value);
        bool Contains(string key);
    }
}
