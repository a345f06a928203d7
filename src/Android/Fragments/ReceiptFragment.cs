/*
 * Shows an order's receipt in a web view. OnCreateView inflates the layout and keeps the web view
 * and loading overlay. SyncData is called separately with an order id: it fetches the receipt from
 * the store client and loads the receipt's HTML body into that web view.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Webkit;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Store;

namespace QUARENEX.Mobiles.Android.Fragments
{
    /// <summary>
    /// The receipt of an order, as the HTML page the store makes of it.
    /// </summary>
    public class ReceiptFragment : BaseFragment
    {
        WebView wvReceipt;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.fragment_receipt, container, false);
            wvReceipt = view.FindViewById<WebView>(Resource.Id.wvReceipt);
            LoadingOverlay = view.FindViewById<View>(Resource.Id.loadingOverlay);

            return view;
        }

        /// <summary>
        /// async void lets callers fire this without awaiting it, so every failure is handled here:
        /// the exception goes to the error dialog and the overlay is hidden in finally.
        /// </summary>
        public async void SyncData(int orderId)
        {
            try
            {
                ShowLoadingOverlay();
                var receipt = await StoreClient.Instance.GetReceipt(orderId);
                // A null receipt, or a call made before OnCreateView has found the web view,
                // leaves the page as it was without an error.
                if (receipt != null && wvReceipt != null)
                {
                    // The API base URL is given as the base, so relative links and images in the
                    // receipt body resolve against the store's server.
                    wvReceipt.LoadDataWithBaseURL(ApiUrl.BaseUrl, receipt.Body, "text/html", "utf-8", null);
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "ReceiptFragment.SyncData");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }
    }
}
