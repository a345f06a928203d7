/*
 * Shows an about-us page in a WebView. OnCreateView inflates the layout, then initControls wires
 * the loading overlay and a WebView with JavaScript enabled, and syncData fetches the text from
 * StoreClient and loads it as HTML. initControls has to run before syncData, because syncData
 * writes to wvContent.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Store;
using System;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class AboutUsFragment : BaseFragment
    {
        WebView wvContent;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var rootView = inflater.Inflate(Resource.Layout.aboutus, container, false);
            initControls(rootView);
            // syncData is async void, so OnCreateView returns the view before the text arrives;
            // the WebView is filled later, and failures surface only through the error dialog.
            syncData();

            return rootView;
        }

        private void initControls(global::Android.Views.View view)
        {
            try
            {
                //init activity loading
                LoadingOverlay = view.FindViewById(Resource.Id.root_loading);
                InitClearFocus();

                //init MyWebView
                wvContent = view.FindViewById<WebView>(Resource.Id.wv_content);
                wvContent.Settings.JavaScriptEnabled = true;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "AboutUsFragment.initControls");
            }
        }

        private async void syncData()
        {
            ShowLoadingOverlay();
            try
            {
                string anouncementText = await StoreClient.Instance.GetAboutUs();
                if (anouncementText is not null)
                {
                    // Using ApiUrl.BaseUrl as the base URL makes relative links and resources in
                    // the returned HTML resolve against the API host; a null text leaves the
                    // WebView empty.
                    wvContent.LoadDataWithBaseURL(ApiUrl.BaseUrl, HtmlHelper.SurroundWithCustomFont(anouncementText), "text/html", "utf-8", null);
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "AboutUsFragment.syncData");
            }
            finally
            {
                // The overlay is hidden in finally, so it goes away whether the fetch succeeded,
                // returned null or threw.
                HideLoadingOverlay();
            }
        }
    }
}
