/*
 * Tracks a registration WebView and reports through OnRedirected. Each finished page and any
 * about:blank navigation counts as PageLoaded, and a URL containing the registration success
 * address counts as SuccessfullyFinished. Both navigation overrides pass the URL as a string to
 * one private check.
 */
using Android.Content;
using Android.Webkit;
using QUARENEX.Mobiles.Enums;
using QUARENEX.Mobiles.Store;
using System;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class RegisterWebViewClient
        : WebViewClient
    {
        /// <summary>
        /// A delegate field, null with no subscriber, so each raise checks it first.
        /// </summary>
        public EventHandler<RegisterStatusType> OnRedirected;

        public RegisterWebViewClient()
        { }

        public override bool ShouldOverrideUrlLoading(WebView view,
        IWebResourceRequest request)
        {
            return ShouldOverrideUrlLoading(view.Context, request.Url.ToString());
        }

        [Obsolete]
        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            return ShouldOverrideUrlLoading(view.Context, url);
        }

        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);

            if (OnRedirected != null)
            {
                OnRedirected(this, RegisterStatusType.PageLoaded);
            }
        }

        private bool ShouldOverrideUrlLoading(Context context, string redirectUrl)
        {
            if (!string.IsNullOrEmpty(redirectUrl))
            {
                if (redirectUrl.Contains("about:blank"))
                {
                    if (OnRedirected != null)
                    {
                        OnRedirected(this, RegisterStatusType.PageLoaded);
                    }
                }
                else if (redirectUrl.Contains(ApiUrl.REGISTER_SUCCESS_REDIRECT_URL))
                {
                    if (OnRedirected != null)
                    {
                        OnRedirected(this, RegisterStatusType.SuccessfullyFinished);
                    }
                }
            }

            // Returning true for every URL stops the WebView from following any navigation the
            // page starts; a null or empty URL raises nothing.
            return true;
        }

    }
}
