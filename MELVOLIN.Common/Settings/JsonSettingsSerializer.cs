/*
 * Stores settings dictionaries as UTF-8 JSON with JavaScriptSerializer; reading swallows every
 * exception and returns an empty dictionary instead.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.Script.Serialization;

namespace MELVOLIN.Common.Settings
{
    public class JsonSettingsSerializer : ISettingsSerializer
    {
        private readonly JavaScriptSerializer _javaScriptSerializer;

        public JsonSettingsSerializer()
        {
            _javaScriptSerializer = new JavaScriptSerializer();
        }

        #region ISettingsSerializer
        public IDictionary<string, object> Deserialize(byte[] values)
        {
            try
            {
                string text = Encoding.UTF8.GetString(values);
                // JavaScriptSerializer brings numbers back in its own numeric types rather than
                // the property's type, which SettingsBase.GetValue converts on read.
                return _javaScriptSerializer.Deserialize<Dictionary<string, object>>(text);
            }
            catch (Exception)
            {
            }
            // Reached on any failure, such as malformed JSON or a null array, so a corrupt store
            // loads as no values and every property falls back to its default.
            return new Dictionary<string, object>();
        }

        public byte[] Serialize(IDictionary<string, object> values)
        {
            string content = _javaScriptSerializer.Serialize(values);
            byte[] result = Encoding.UTF8.GetBytes(content);
            return result;
        }
        #endregion
    }
}
