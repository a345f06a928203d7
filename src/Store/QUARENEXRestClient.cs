/*
 * Sends store API requests over HttpClient, adds a set of default headers to each one, and returns
 * the body as a QUARENEXRestClientResponce. A 401 reply triggers RefreshToken, which signs in
 * again with the stored account's password. If that succeeds, the request is cloned and sent once
 * more, since an HttpRequestMessage cannot be sent twice. A 401 that persists, or a failed
 * refresh, raises OnUnauthorized; an exception raises OnFailed and is stored on the response
 * instead of being thrown. GetStreamByUrlAsync is a separate plain GET that skips the default
 * headers and the retry.
 */
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Services.Authorization;
using QUARENEX.Mobiles.Store;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace QUARENEX.Mobiles.Store
{
    public class QUARENEXRestClient : HttpClient
    {
        /// <summary>
        /// Default Headers used by all Requests
        /// </summary>
        Dictionary<string, string> DefaultHeaders { get; set; }

        public AuthorizationService _authorizationService;

        /// <summary>
        /// Raised with null event args when a 401 persists after the retry, or when the token
        /// refresh does not return OK.
        /// </summary>
        public event EventHandler OnUnauthorized;
        /// <summary>
        /// Raised with null event args when sending or reading throws; the response then carries
        /// the exception.
        /// </summary>
        public event EventHandler OnFailed;
        /// <summary>
        /// Constructor
        /// </summary>
        public QUARENEXRestClient()
        {
            DefaultHeaders = new Dictionary<string, string>();
            _authorizationService = new AuthorizationService();
        }

        /// <summary>
        /// Secondary constructor
        /// </summary>
        /// <param name="handler">HTTP Handler</param>
        public QUARENEXRestClient(HttpMessageHandler handler) : base(handler)
        {
            DefaultHeaders = new Dictionary<string, string>();
            _authorizationService = new AuthorizationService();
        }

        /// <summary>
        /// Adds an HTTP header sent with every request
        /// </summary>
        /// <param name="name">Header Name</param>
        /// <param name="value">Header Value</param>
        public void AddDefaultHeader(string name, string value)
        {
            // The first value wins: adding an existing name again is ignored rather than replacing
            // it, so remove the header before changing its value.
            if (!DefaultHeaders.ContainsKey(name))
            {
                DefaultHeaders.Add(name, value);
            }
        }

        /// <summary>
        /// Removes an HTTP header sent with every request
        /// </summary>
        /// <param name="name">Header Name</param>
        public void RemoveDefaultParameter(string name)
        {
            // Affects only the default set; requests that already received the header keep it.
            DefaultHeaders.Remove(name);
        }

        /// <summary>
        /// Execute Task
        /// </summary>
        /// <param name="request">QUARENEXRestClientRequest</param>
        public async Task<QUARENEXRestClientResponce> ExecuteTaskAsync(QUARENEXRestClientRequest request, HttpCompletionOption options = HttpCompletionOption.ResponseContentRead)
        {
            QUARENEXRestClientResponce result = new QUARENEXRestClientResponce();

            // Headers already set on the request take precedence over defaults of the same name.
            foreach (var header in DefaultHeaders)
            {
                if (!request.Headers.Contains(header.Key))
                {
                    request.Headers.Add(header.Key, header.Value);
                }
            }

            try
            {
                HttpResponseMessage baseResult = await base.SendAsync(request, options);

                // Refresh the access token and retry once when the request fails with 401
                if (baseResult.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    // Example: if the stored account signs in and gets an access token, the result
                    // is OK and the request is resent. If no password is stored, the result is
                    // NoContent and OnUnauthorized fires without a resend.
                    var authResult = await RefreshToken();

                    if (authResult == System.Net.HttpStatusCode.OK)
                    {
                        // HttpClient refuses to send the same request message twice, so a fresh
                        // copy is built.
                        var cloneRequest = await CloneAsync(request);

                        baseResult = await base.SendAsync(cloneRequest, options);

                        if (baseResult.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            OnUnauthorized?.Invoke(this, null);
                        }
                    }
                    else
                    {
                        OnUnauthorized?.Invoke(this, null);
                    }
                }

                // The body is read whatever the status. Non-401 errors such as 404 or 500
                // therefore come back with IsError false and the server's body as Content.
                string resultFinal = await baseResult.Content.ReadAsStringAsync();

                result.SetContent(resultFinal);
            }
            catch (Exception ex)
            {
                result.IsError = true;
                result.Exception = ex;
                OnFailed?.Invoke(this, null);
            }

            return result;
        }

        /// <summary>
        /// Not routed through ExecuteTaskAsync, so there are no default headers and no 401 retry. A
        /// non-success status or an exception yields null, and exceptions are logged.
        /// </summary>
        public async Task<Stream> GetStreamByUrlAsync(string url)
        {
            try
            {
                var baseResult = await base.SendAsync(new HttpRequestMessage
                {
                    RequestUri = new Uri(url),
                    Method = new HttpMethod("GET"),
                });

                if (baseResult != null && baseResult.IsSuccessStatusCode)
                {
                    var imageStream = await baseResult.Content.ReadAsStreamAsync();

                    return imageStream;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Exception(ex);
            }

            return null;
        }

        public async Task<HttpStatusCode> RefreshToken()
        {
            Account account = await _authorizationService.GetStoredAccountAsync();

            // NoContent signals that there was nothing to sign in with.
            if (account == null || string.IsNullOrEmpty(account.Properties["password"]))
            {
                return System.Net.HttpStatusCode.NoContent;
            }

            LoginResultModel loginResult = await StoreClient.Instance.SignIn(account.Username, account.Properties["password"]);

            // Success is judged only by a non-empty access token on the sign-in result.
            if (loginResult != null && !string.IsNullOrEmpty(loginResult.access_token))
            {
                return System.Net.HttpStatusCode.OK;
            }
            else
            {
                return System.Net.HttpStatusCode.BadRequest;
            }
        }

        public async Task<QUARENEXRestClientRequest> CloneAsync(QUARENEXRestClientRequest request)
        {
            // The base URL here only satisfies the constructor; RequestUri is overwritten from the
            // original below.
            var clone = new QUARENEXRestClientRequest(ApiUrl.BaseUrl)
            {
                Content = await CloneAsync(request.Content),
                Version = request.Version
            };

            // Properties hold the values added through AddParameter, so those values carry over to
            // the clone.
            foreach (var prop in request.Properties)
            {
                clone.Properties.Add(prop);
            }

            // Only the client's default headers are placed on the clone; other headers set
            // directly on the original request are not copied.
            foreach (var header in DefaultHeaders)
            {
                clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            // If copying the URI or method throws, the error is ignored and the clone keeps its
            // constructor defaults.
            try
            {
                clone.RequestUri = request.RequestUri;
                clone.Base.Method = request.Base.Method;
            }
            catch (Exception)
            {
                //ignored
            }

            return clone;
        }

        public async Task<HttpContent> CloneAsync(HttpContent content)
        {
            if (content == null) return null;

            // The body is buffered in memory and rewound, so the new StreamContent starts reading
            // at byte zero.
            MemoryStream ms = new MemoryStream();
            await content.CopyToAsync(ms).ConfigureAwait(false);
            ms.Position = 0;

            StreamContent clone = new StreamContent(ms);

            // Content headers such as Content-Type are copied, so the server parses the resent
            // body the same way.
            foreach (var header in content.Headers)
            {
                clone.Headers.Add(header.Key, header.Value);
            }

            return clone;
        }
    }
}
