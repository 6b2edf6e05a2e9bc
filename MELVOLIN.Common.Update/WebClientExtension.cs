/*
 * Downloads a JSON string and deserializes it to T. Any download or parse error is swallowed and
 * yields default(T), which is null for reference types, so callers must test the result.
 */
using System;
using System.Net;
using System.Web.Script.Serialization;

namespace MELVOLIN.Common.Update
{
    public static class WebClientExtension
    {
        public static T DownloadObject<T>(this WebClient client, string jsonRequestUrl)
        {
            try
            {
                var jsonString = client.DownloadString(jsonRequestUrl);
                JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
                return jsonSerializer.Deserialize<T>(jsonString);
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
