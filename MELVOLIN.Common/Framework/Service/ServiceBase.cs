/*
 * Base for clients of an HTTP JSON service. A derived class builds a relative path with
 * CreateCommand, and InvokeMethod sends it against BaseUrl through WebClient and returns the
 * response text. The generic overload then deserializes that text into T. Non-empty content makes
 * the request a UTF-8 JSON POST; otherwise it is a GET.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization.Json;
using System.Net;
using System.IO;

namespace MELVOLIN.Common.Framework.Service
{
    public abstract class ServiceBase
    {
        /// <summary>
        /// Appends a missing trailing slash so that BaseUrl + command joins cleanly, e.g. "api"
        /// becomes "api/". A null baseUrl throws here. The BaseUrl setter does no such check.
        /// </summary>
        public ServiceBase(string baseUrl)
        {
            if (!baseUrl.EndsWith("/")) baseUrl += "/";
            this.BaseUrl = baseUrl;
        }

        private string baseUrl;

        public string BaseUrl
        {
            get { return baseUrl; }
            set { baseUrl = value; }
        }

        protected virtual T InvokeMethod<T>(string command, object parameter = null)
        {
            // A failed request yields an empty string, and that empty string is still handed to
            // the deserializer.
            var jsonString = this.InvokeMethod(command, parameter);

            var ser = new DataContractJsonSerializer(typeof(T));
            var bytes = Encoding.UTF8.GetBytes(jsonString);
            using (var ms = new MemoryStream(bytes))
            {
                return (T) ser.ReadObject(ms);
            }
        }

        protected virtual string InvokeMethod(string command, object parameter = null)
        {
            // Any exception from serialization or from the request is swallowed and an empty
            // string is returned, so a failure looks the same as an empty response.
            try
            {
                // A string parameter is sent as-is, any other object is serialized to JSON, and
                // null or empty content selects a GET.
                string content = (parameter is string ? parameter as string : ConvertToJson(parameter));

                using (WebClient client = new WebClient())
                {
                    if (!string.IsNullOrEmpty(content))
                    {
                        // use post
                        client.Encoding = Encoding.UTF8;
                        client.Headers[HttpRequestHeader.ContentType] = "application/json";
                        return client.UploadString(BaseUrl + command, "POST", content);
                    }
                    else
                    {
                        return client.DownloadString(BaseUrl + command);
                    }
                }
            }
            catch (Exception) { }
            return string.Empty;
        }

        /// <summary>
        /// Starts the same request and returns at once. The response is discarded, and exceptions
        /// raised while starting are swallowed.
        /// </summary>
        protected virtual void InvokeMethodAsync(string command, object parameter = null)
        {
            try
            {
                string content = (parameter is string ? parameter as string : ConvertToJson(parameter));

                WebClient client = new WebClient();
                // The client is released once its request completes.
                client.UploadStringCompleted += (sender, e) => client.Dispose();
                client.DownloadStringCompleted += (sender, e) => client.Dispose();
                if (!string.IsNullOrEmpty(content))
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    client.UploadStringAsync(new Uri(BaseUrl + command), "POST", content);
                }
                else
                {
                    client.DownloadStringAsync(new Uri(BaseUrl + command));
                }
            }
            catch (Exception){}
        }

        protected static string ConvertToJson(object value)
        {
            if (value == null) return string.Empty;

            // Serializes with the value's runtime type, so a derived instance is written with its
            // own members.
            var ser = new DataContractJsonSerializer(value.GetType());
            using (MemoryStream stream = new MemoryStream())
            {
                ser.WriteObject(stream, value);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Appends each non-null parameter's string form after a '/', e.g. ("items", 5, null, "a")
        /// gives "items/5/a".
        /// </summary>
        protected string CreateCommand(string command, params object[] parameters)
        {
            var cmd = new StringBuilder();
            cmd.Append(command);
            foreach (var p in parameters)
            {
                if (p != null)
                {
                    cmd.Append('/');
                    cmd.Append(p);
                }
            }

            return cmd.ToString();
        }
    }
}
