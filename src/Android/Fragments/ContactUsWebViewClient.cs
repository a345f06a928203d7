/*
 * Reports the state of a contact-us WebView through OnRedirected. A finished page or an
 * about:blank navigation is reported as PageLoaded, and a URL containing the contact-us success
 * address as SuccessfullyFinished. Both navigation overrides share one private check, and each
 * finished page gets a script that applies a bundled font to paragraphs.
 */
using Android.Content;
using Android.Webkit;
using QUARENEX.Mobiles.Enums;
using QUARENEX.Mobiles.Store;
using System;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class ContactUsWebViewClient
        : WebViewClient
    {
        /// <summary>
        /// A plain delegate field rather than an event, so it is null until someone subscribes,
        /// which is why every raise checks it first.
        /// </summary>
        public EventHandler<ContactUsStatusType> OnRedirected;

        public ContactUsWebViewClient()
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
                OnRedirected(this, ContactUsStatusType.PageLoaded);
            }

            // Runs after the PageLoaded notice on every finished page; the javascript: URL adds a
            // @font-face for the asset font and sets that family on each p element present at that
            // moment.
            string fontFaceCSS = "@font-face { font-family: 'SpoofTrial'; src: url('file:///android_asset/SpoofTrial-Regular.otf'); }";
            string scriptToInjectFont = "javascript:(function() {var style = document.createElement('style');style.innerHTML = '" + fontFaceCSS + "';document.head.appendChild(style);var divElements = document.querySelectorAll('p');for (var i = 0; i < divElements.length; i++) {    divElements[i].style.fontFamily = 'SpoofTrial';}})()";
           view.LoadUrl(scriptToInjectFont);

        }

        private bool ShouldOverrideUrlLoading(Context context, string redirectUrl)
        {
            if (!string.IsNullOrEmpty(redirectUrl))
            {
                if (redirectUrl.Contains("about:blank"))
                {
                    if (OnRedirected != null)
                    {
                        OnRedirected(this, ContactUsStatusType.PageLoaded);
                    }
                }
                else if (redirectUrl.Contains(ApiUrl.CONTACTUS_SUCCESS_REDIRECT_URL))
                {
                    if (OnRedirected != null)
                    {
                        OnRedirected(this, ContactUsStatusType.SuccessfullyFinished);
                    }
                }
            }

            // Returning true for every URL, matched or not, cancels each navigation the page
            // itself starts; only the event is raised.
            return true;
        }

    }
}
