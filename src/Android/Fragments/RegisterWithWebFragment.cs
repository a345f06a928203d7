/*
 * Shows the store's registration page in a web view and reacts to where that page leads.
 * OnCreateView first wires the controls, including a RegisterWebViewClient, and then starts the
 * page load. The client reports progress through OnRedirected. That handler hides the loading
 * overlay once the page has loaded. When registration finishes, it hands over to the login screen
 * and closes the hosting activity.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Enums;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Store;
using System;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class RegisterWithWebFragment : BaseFragment
    {
        private WebView wvContent;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.fragment_register_with_web, container, false);

            initControls(view);
            // This must follow initControls, which finds wvContent. If initControls failed before
            // that point, the load here throws and is reported by syncData's own handler.
            syncData();

            return view;
        }

        private void initControls(View view)
        {
            try
            {
                LoadingOverlay = view.FindViewById(Resource.Id.loading_overlay);

                SclContent = view.FindViewById<UsefulScrollView>(Resource.Id.scl_content);
                // Scroll events of the content scroll view are routed to SclContent_ScrollChange.
                SclContent.ScrollEventHandler += SclContent_ScrollChange;
                InitClearFocus();

                BtnMoveTop = view.FindViewById<ImageButton>(Resource.Id.btn_movetop);
                BtnMoveTop.Click += BtnMoveTop_Click;

                wvContent = view.FindViewById<WebView>(Resource.Id.wv_content);
                // The client reports page-load and finished-registration statuses through
                // OnRedirected, which is handled by WebViewClient_OnRedirected below.
                RegisterWebViewClient webViewClient = new RegisterWebViewClient();
                webViewClient.OnRedirected += WebViewClient_OnRedirected;

                // JavaScript is enabled before any page is loaded, so the page's scripts run from
                // the first load.
                wvContent.Settings.JavaScriptEnabled = true;
                wvContent.SetWebViewClient(webViewClient);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "RegisterWithWebFragment.initControls");
            }
        }

        /// <summary>
        /// PageLoaded hides the overlay; SuccessfullyFinished opens the login screen, which tells
        /// the new customer to sign in.
        /// </summary>
        private void WebViewClient_OnRedirected(object sender, RegisterStatusType status)
        {
            switch (status)
            {
                case RegisterStatusType.PageLoaded:
                    HideLoadingOverlay();
                    break;
                case RegisterStatusType.SuccessfullyFinished:
                    var loginScreen = new Intent(ParentActivity, typeof(LoginActivity));
                    loginScreen.PutExtra("IsRegistered", true);
                    StartActivity(loginScreen);
                    // Finishing the parent activity takes the registration screen off the back
                    // stack, so Back from the login screen does not return to it.
                    ParentActivity.Finish();
                    break;
            }
        }

        private void syncData()
        {
            try
            {
                ShowLoadingOverlay();

                // The URL is the base URL, the work context's SEO location and the register path,
                // joined by slashes. For a location "en", this gives the base URL, then "/en/",
                // then the register path.
                wvContent.LoadUrl(ApiUrl.BaseUrl + "/" + WorkContext.Instance.SeoLocation + "/" + ApiUrl.REGISTER_APP_URL);
            }
            catch (Exception ex)
            {
                // The overlay is hidden here only on failure. After a successful start it stays up
                // until the client reports PageLoaded.
                HideLoadingOverlay();
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "RegisterWithWebFragment.syncData");
            }
        }
    }
}
