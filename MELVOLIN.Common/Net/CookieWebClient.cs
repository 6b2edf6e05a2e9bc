/*
 * Keeps one CookieContainer across all requests made by a WebClient. GetWebRequest attaches the
 * container to each outgoing HTTP request, and GetWebResponse copies each HTTP response's cookies
 * back into it, so later calls on the same instance send them. The UploadValues overloads also
 * accept any object and post its public instance properties as form fields.
 */
using System;
using System.Net;

namespace MELVOLIN.Common.Net
{

    public class CookieWebClient : WebClient
    {
        readonly CookieContainer _CookieContainer = new CookieContainer();

        /// <summary>
        /// Every constructor reaches this chain, so the user-agent header is always set.
        /// </summary>
        public CookieWebClient() : this("Mozilla")
        {
        }

        public CookieWebClient(string userAgent)
        {
            Headers.Add("user-agent", userAgent);
        }

        /// <summary>
        /// A null container keeps the one created by the field initializer, so CookieContainer is
        /// never null.
        /// </summary>
        public CookieWebClient(CookieContainer container) : this()
        {
            if (container != null)
            {
                this._CookieContainer = container;
            }
        }

        public CookieContainer CookieContainer => this._CookieContainer;

        protected override WebResponse GetWebResponse(WebRequest request)
        {
            WebResponse response = base.GetWebResponse(request);
            CookieCollection cookies = null;
            // Only HTTP responses expose a cookie collection; responses for other schemes leave
            // the container unchanged.
            if (response is HttpWebResponse)
            {
                cookies = (response as HttpWebResponse).Cookies;
            }
            if (cookies != null)
            {
                this._CookieContainer.Add(cookies);
            }
            return response;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            if (request is HttpWebRequest)
            {
                (request as HttpWebRequest).CookieContainer = this._CookieContainer;
            }
            return request;
        }

        /// <summary>
        /// The overloads without a method pass null, which leaves the choice of method to
        /// WebClient's default.
        /// </summary>
        public byte[] UploadValues(string address, dynamic data)
        {
            return UploadValues(address, null, data);
        }

        public byte[] UploadValues(Uri address, dynamic data)
        {
            return UploadValues(address, null, data);
        }

        public byte[] UploadValues(string address, string method, dynamic data)
        {
            return UploadValues(new Uri(address), method, data);
        }

        public byte[] UploadValues(Uri address, string method, dynamic data)
        {
            // For example, new { user = "a", id = 5 } posts user=a and id=5; a null property value
            // becomes an empty string through Convert.ToString.
            System.Reflection.PropertyInfo[] properties = data.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            var values = new System.Collections.Specialized.NameValueCollection();
            foreach (System.Reflection.PropertyInfo p in properties)
            {
                // Each value is sent as its text, whatever its type.
                values.Add(p.Name, Convert.ToString(p.GetValue((object)data, null)));
            }
            return base.UploadValues(address, method, values);
        }
    }
}
