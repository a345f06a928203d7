/*
 * Displays kashrus content as formatted text in a TextView. OnCreateView inflates the layout, and
 * initControls wires the scroll view, move-to-top button and loading overlay. syncData then
 * fetches HTML from StoreClient, rewrites root-relative image sources to absolute ones and renders
 * the result through StringHelper.GetHtml with a KashrusImageGetter. syncData is async void, so
 * the view is returned first and the text is filled in once it arrives.
 */
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Store;
using System;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class KashrusFragment : BaseFragment
    {
        TextView txtContent;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var rootView = inflater.Inflate(Resource.Layout.kashrus, container, false);
            initControls(rootView);
            syncData();

            return rootView;
        }

        private void initControls(global::Android.Views.View view)
        {
            try
            {
                //init activity loading
                LoadingOverlay = view.FindViewById(Resource.Id.root_loading);
                SclContent = view.FindViewById<UsefulScrollView>(Resource.Id.scl_content);
                // Scroll events go to SclContent_ScrollChange, and BtnMoveTop is wired just below
                // to return to the top.
                SclContent.ScrollEventHandler += SclContent_ScrollChange;
                InitClearFocus();
                BtnMoveTop = view.FindViewById<ImageButton>(Resource.Id.btn_move_top);
                BtnMoveTop.Click += BtnMoveTop_Click;

                txtContent = view.FindViewById<TextView>(Resource.Id.txt_content);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "KashrusFragment.initControls");
            }
        }

        private async void syncData()
        {
            ShowLoadingOverlay();
            try
            {
                string kashrusText = await StoreClient.Instance.GetKashrus();
                if (kashrusText is not null)
                {
                    // Example: src="/img/a.png" becomes src="{BaseUrl}/img/a.png"; only
                    // double-quoted sources starting with a slash are rewritten, so absolute URLs
                    // are left as they are.
                    kashrusText = kashrusText.Replace("src=\"/", $"src=\"{ApiUrl.BaseUrl}/");
                    txtContent.TextFormatted = Helpers.StringHelper.GetHtml(kashrusText, new Custom.KashrusImageGetter(), null);
                }
                // The overlay is hidden here on success and again in finally, which also covers
                // the failure path.
                HideLoadingOverlay();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "KashrusFragment.syncData");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }
    }
}
