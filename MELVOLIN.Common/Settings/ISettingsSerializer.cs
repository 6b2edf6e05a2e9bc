/*
 * Turns a settings name-to-value dictionary into bytes and back.
 */
using System.Collections.Generic;

namespace MELVOLIN.Common.Settings
{
    public interface ISettingsSerializer
    {
        IDictionary<string, object> Deserialize(byte[] values);
        byte[] Serialize(IDictionary<string, object> values);
    }
}
