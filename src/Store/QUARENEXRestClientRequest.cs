/*
 * Wraps HttpRequestMessage with a fixed base URL, a Resource setter that builds the full URI from
 * a relative route, a string-based Method and parameter helpers. Every AddParameter call stores
 * the pair both in Properties and in a private dictionary, then rebuilds the whole form-encoded
 * body. As a result, Content holds all parameters added so far.
 */
using QUARENEX.Mobiles.Utils;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;

namespace QUARENEX.Mobiles.Store
{
    public class QUARENEXRestClientRequest : HttpRequestMessage
    {
        private IDictionary<string, object> _FormsParameters;
        private string _BaseUrl { get; set; }

        public QUARENEXRestClientRequest(string baseUrl)
        {
            _BaseUrl = baseUrl;

            if (!_BaseUrl.EndsWith("/"))
            {
                _BaseUrl += "/";
            }

            _FormsParameters = new Dictionary<string, object>();
        }

        public HttpRequestMessage Base
        {
            get
            {
                return (HttpRequestMessage)this;
            }
        }

        public string Resource
        {
            get
            {
                // Returns the full absolute URI, not the relative route that was set.
                return RequestUri.AbsoluteUri;
            }
            set
            {
                var resource = value;

                if (resource.StartsWith("/"))
                {
                    resource = resource.Substring(1);
                }

                RequestUri = new System.Uri(_BaseUrl + resource);
            }
        }

        public string Method
        {
            get
            {
                return Base.Method.Method.ToUpper();
            }
            set
            {
                // Only these four verbs are recognised; null or any other value leaves the current
                // method (GET by default) unchanged.
                switch (value?.ToUpper())
                {
                    case "GET":
                        Base.Method = HttpMethod.Get;
                        break;
                    case "POST":
                        Base.Method = HttpMethod.Post;
                        break;
                    case "DELETE":
                        Base.Method = HttpMethod.Delete;
                        break;
                    case "PUT":
                        Base.Method = HttpMethod.Put;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The same dictionary that AddParameter writes to, so it lists every parameter added.
        /// </summary>
        public IDictionary<string, object> Parameters
        {
            get { return Properties; }
        }

        /// <summary>
        /// Example: a=1 and b='x y' give '?a=1&amp;b=x+y'. With no parameters the result is ''.
        /// </summary>
        public string GetParameters()
        {
            string parameters = string.Empty;

            foreach (var item in _FormsParameters)
            {
                if (!string.IsNullOrEmpty(parameters))
                {
                    parameters += "&";
                }
                else
                {
                    parameters += "?";
                }

                var value = (item.Value ?? string.Empty).ToString();
                parameters += WebUtility.UrlEncode(item.Key) + "=" + WebUtility.UrlEncode(value);
            }

            return parameters;
        }

        public void AddParameter(string name, object value)
        {
            // A repeated name makes Add throw here, before the private dictionary changes.
            Properties.Add(name, value);

            _FormsParameters.Add(name, value);

            // Rebuilding replaces any Content set earlier, including a body from the byte-array
            // overload.
            AddFormParameter(_FormsParameters);
        }

        public void AddParameter(string contentType, byte[] data, ParameterType mode)
        {
            // The bytes are decoded as UTF-8 and sent as text with the given content type,
            // replacing any form body; a later AddParameter call replaces this body in turn.
            var str = Encoding.UTF8.GetString(data);

            Content = new StringContent(str, Encoding.UTF8, contentType);
        }

        public void AddFormParameter(IDictionary<string, object> parameters)
        {
            var contentType = "application/x-www-form-urlencoded";
            string parameterList = string.Empty;
            foreach (var item in parameters)
            {
                if (!string.IsNullOrEmpty(parameterList))
                {
                    parameterList += "&";
                }
                // Null values become empty, so a null value is sent as 'key='.
                var value = (item.Value ?? string.Empty).ToString();
                parameterList += WebUtility.UrlEncode(item.Key) + "=" + WebUtility.UrlEncode(value);
            }
            Content = new StringContent(parameterList, Encoding.UTF8, contentType);
        }
    }
}
