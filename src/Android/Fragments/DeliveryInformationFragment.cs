/*
 * Shows delivery information fetched from the store client as HTML in a web view. initControls
 * finds the overlay, scroll view, move-to-top button and web view; syncData then shows the
 * overlay, awaits the description and loads it wrapped in the custom font. The overlay is hidden
 * in the finally block whether the fetch succeeds or fails.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using System;
using Android.Content.Res;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Enums;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Store;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class DeliveryInformationFragment : BaseFragment
    {
        WebView txtContent;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.fragment_delivery_information, container, false);
            initControls(view);
            syncData();
            return view;
        }

        void initControls(View view)
        {
            try
            {
                LoadingOverlay = view.FindViewById(Resource.Id.loadingLayoutId);
                // The scroll view is found by a literal resource id, and its scroll events go to
                // SclContent_ScrollChange.
                SclContent = view.FindViewById<UsefulScrollView>(2131231327);
                SclContent.ScrollEventHandler += this.SclContent_ScrollChange;
                InitClearFocus();

                BtnMoveTop = view.FindViewById<ImageButton>(Resource.Id.btnMoveTop);
                BtnMoveTop.Click += BtnMoveTop_Click;

                txtContent = view.FindViewById<WebView>(Resource.Id.txtContent);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "DeliveryInformationFragment.initControls");
            }
        }

        /// <summary>
        /// Being async void, it lets OnCreateView return the view before the content arrives;
        /// failures are shown in the error dialog here instead of reaching the caller.
        /// </summary>
        async void syncData()
        {
            try
            {
                ShowLoadingOverlay();
                string description = await StoreClient.Instance.GetDeliveryInformation();
                // A null description leaves the web view empty.
                if (description != null)
                    txtContent.LoadDataWithBaseURL(ApiUrl.BaseUrl, HtmlHelper.SurroundWithCustomFont(description), "text/html", "utf-8", null);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "DeliveryInformationFragment.syncData");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }
    }
}
