/*
 * Shows the contact-us web page inside the fragment and closes the host activity once the page
 * reaches its success address. OnCreateView inflates the layout and wires the shared scroll,
 * move-to-top and overlay controls plus a ContactUsWebViewClient. It then builds the page URL from
 * WorkContext and loads it behind the loading overlay. The client's events drive the rest:
 * PageLoaded hides the overlay, and SuccessfullyFinished shows a thank-you dialog whose OK
 * finishes the activity.
 */
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Enums;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Store;
using System;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class ContactUsWithWebFragment : BaseFragment
    {
        private WebView wvContent;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.fragment_contactus_with_web, container, false);

            // initControls must run first because syncData loads into wvContent; if wiring failed,
            // the load throws and syncData's catch hides the overlay again.
            initControls(view);
            syncData();

            return view;
        }

        private void initControls(View view)
        {
            try
            {
                LoadingOverlay = view.FindViewById(Resource.Id.loading_overlay);

                SclContent = view.FindViewById<UsefulScrollView>(Resource.Id.scl_content);
                SclContent.ScrollEventHandler += SclContent_ScrollChange;
                InitClearFocus();

                BtnMoveTop = view.FindViewById<ImageButton>(Resource.Id.btn_movetop);
                BtnMoveTop.Click += BtnMoveTop_Click;

                wvContent = view.FindViewById<WebView>(Resource.Id.wv_content);
                ContactUsWebViewClient webViewClient = new ContactUsWebViewClient();
                webViewClient.OnRedirected += WebViewClient_OnRedirected;

                // JavaScript must be on for the font script the client loads as a javascript: URL
                // after each page.
                wvContent.Settings.JavaScriptEnabled = true;
                wvContent.SetWebViewClient(webViewClient);

            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "ContactUsWithWebFragment.initControls");
            }
        }

        /// <summary>
        /// Statuses other than these two are ignored.
        /// </summary>
        private void WebViewClient_OnRedirected(object sender, ContactUsStatusType status)
        {
            switch (status)
            {
                case ContactUsStatusType.PageLoaded:
                    HideLoadingOverlay();
                    break;
                case ContactUsStatusType.SuccessfullyFinished:
                    goBack();
                    break;
            }
        }

        private void syncData()
        {
            try
            {
                // Stays visible until the client reports PageLoaded, either from a finished page
                // or an about:blank navigation.
                ShowLoadingOverlay();

                string url = ApiUrl.BaseUrl + "/" + WorkContext.Instance.SeoLocation + "/" + ApiUrl.CONTACTUS_APP_URL;

                // Customer details are appended only when an email exists; each value is
                // URL-encoded, so "Ann Lee" becomes "Ann+Lee", and a null name or phone gives an
                // empty parameter.
                if (WorkContext.Instance.Customer != null && !string.IsNullOrEmpty(WorkContext.Instance.Customer.Email))
                {
                    url += $"?email={System.Net.WebUtility.UrlEncode(WorkContext.Instance.Customer.Email)}&name={System.Net.WebUtility.UrlEncode(WorkContext.Instance.Customer.FullName)}&phone={System.Net.WebUtility.UrlEncode(WorkContext.Instance.Customer.Phone)}";
                }

                wvContent.LoadUrl(url);
            }
            catch (Exception ex)
            {
                 HideLoadingOverlay();
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "ContactUsWithWebFragment.syncData");
            }
        }

        private void goBack()
        {
            string storeName = "";

            var context = WorkContext.Instance;
            if (context != null && context.Stores != null)
            {
                // There is no break, so if several stores match StoreId the last one wins; with no
                // match the name stays empty inside the message.
                for (int i = 0; i < context.Stores.Count; i++)
                {
                    if (context.Stores[i].Id == context.StoreId)
                    {
                        storeName = context.Stores[i].StoreName.ToUpper();
                    }
                }
            }

            string strMessage = $"Thank you for contacting {storeName}. We will get back to you as soon as possible.";

            // Only the OK callback finishes the activity, closing the contact screen.
            DialogHelper.ShowConfirmDialogWithOK(ParentActivity, strMessage, (sdr, obj) =>
            {
                ParentActivity.Finish();
            });
        }
    }
}
