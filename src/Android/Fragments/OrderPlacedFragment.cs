/*
 * Shows the confirmation screen after an order is placed. OnCreateView runs initControls first,
 * because syncData writes into the text views that initControls looks up. The contact line is
 * built from the store name and phone in WorkContext. The notice HTML comes from
 * CheckoutViewModel, and customers past their second order may get a rating prompt. The store
 * cache is then cleared and the delivery date reset. The two buttons leave this screen for the
 * account screen or the main screen.
 */
using System;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Custom;
using System.Text.RegularExpressions;
using Android.Text;
using Plugin.StoreReview;
using QUARENEX.Mobiles.Store;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class OrderPlacedFragment : BaseFragment
    {

        private Button btnContinue;
        private Button btnDetail;
        private TextView txtOrderPlacedNotice;
        private TextView txtContactMarket;
        private TextView txtFirstTimeCustomerHtml;
        //Overrides
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(QUARENEX.Mobiles.Android.Resource.Layout.OrderPlacedFragment, container, false);
            initControls(view);
            // syncData is async void and is not awaited, so the view is returned while the cache
            // clear and the delivery-date reset may still be running; its own catch reports any
            // failure.
            syncData();
            return view;
        }

        //Methodes
        private void initControls(View view)
        {
            try
            {
                btnDetail = view.FindViewById<Button>(Resource.Id.btnDetail);
                btnDetail.Click += BtnDetail_Click;
                btnContinue = view.FindViewById<Button>(Resource.Id.btnContinue);
                btnContinue.Click += BtnContinue_Click;
                txtOrderPlacedNotice = view.FindViewById<TextView>(Resource.Id.txtOrderPlacedNotice);
                txtFirstTimeCustomerHtml = view.FindViewById<TextView>(Resource.Id.txtFirstTimeCustomerHtml);
                txtContactMarket = view.FindViewById<TextView>(Resource.Id.txtContactMarket);
                // Picks one of three contact texts. With both values it gives title + " Name at
                // Phone."; with only a name it gives title + " Name."; with only a phone it gives
                // title + " at Phone.". With neither, the text from the layout stays.
                if (!String.IsNullOrEmpty(WorkContext.Instance.StoreName) && !String.IsNullOrEmpty(WorkContext.Instance.StorePhone))
                {
                    txtContactMarket.Text = Context.Resources.GetString(Resource.String.contact_us_title) + " " + WorkContext.Instance.StoreName + " at " + WorkContext.Instance.StorePhone + ".";
                }
                else if (!String.IsNullOrEmpty(WorkContext.Instance.StoreName))
                {
                    txtContactMarket.Text = Context.Resources.GetString(Resource.String.contact_us_title) + " " + WorkContext.Instance.StoreName + ".";
                }
                else if (!String.IsNullOrEmpty(WorkContext.Instance.StorePhone))
                {
                    txtContactMarket.Text = Context.Resources.GetString(Resource.String.contact_us_title) + " at " + WorkContext.Instance.StorePhone + ".";
                }

            }
            catch (Exception ex)
            {
                // If any lookup returns null, the next member access throws and lands here, and
                // the remaining wiring is skipped.
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "OrderPlacedFragment.initControls");
            }
        }

        private async void syncData()
        {
            try
            {
                // The model can be null, and then only the cache clear and the delivery-date reset
                // below run.
                OrderPlacedNoticeModel orderPlacedNoticeModel = CheckoutViewModel.Instance.OrderPlacedNoticeModel;
                if (orderPlacedNoticeModel != null)
                {
                    // Nulls are replaced with empty strings because Regex.Unescape throws on null,
                    // and the HTML helper gets a string either way.
                    if (orderPlacedNoticeModel.OrderPlacedNotice == null)
                    {
                        orderPlacedNoticeModel.OrderPlacedNotice = "";
                    }
                    if (orderPlacedNoticeModel.FirstTimeCustomerHtml == null)
                    {
                        orderPlacedNoticeModel.FirstTimeCustomerHtml = "";
                    }

                    // Unescaping turns sequences such as \n or \" into their characters; any
                    // backslash-quote pair still left afterwards is then turned into a plain
                    // quote.
                    string noticeContent = Regex.Unescape(orderPlacedNoticeModel.OrderPlacedNotice);

                    noticeContent = (noticeContent ?? string.Empty).Replace("\\\"", "\"");
                    // Strips at most one quote from each end, as in a quoted string value. For
                    // example, "Thanks" becomes Thanks. A lone " becomes empty after the first
                    // strip, so the second check is skipped.
                    if (!string.IsNullOrEmpty(noticeContent) && noticeContent.Length > 0 && noticeContent.StartsWith("\""))
                    {
                        noticeContent = noticeContent.Substring(1);
                    }

                    if (!string.IsNullOrEmpty(noticeContent) && noticeContent.Length > 0 && noticeContent.EndsWith("\""))
                    {
                        noticeContent = noticeContent.Substring(0, noticeContent.Length - 1);
                    }

                    // Each view gets its own ImageGetter instance when its HTML is built.
                    txtOrderPlacedNotice.TextFormatted = Helpers.StringHelper.GetHtml(noticeContent, new ImageGetter(), null);
                    txtFirstTimeCustomerHtml.TextFormatted = Helpers.StringHelper.GetHtml(orderPlacedNoticeModel.FirstTimeCustomerHtml, new ImageGetter(), null);
                    // Only the notice is made visible here; the first-time-customer text keeps the
                    // visibility set by the layout.
                    txtOrderPlacedNotice.Visibility = ViewStates.Visible;
                    // The rating prompt starts from the third order: OrderCount 3 shows it, while
                    // 2 does not.
                    if (orderPlacedNoticeModel.OrderCount > 2)
                    {
                        showAppRater();
                    }
                }

                // Runs even when no notice model was stored.
                StoreClient.Instance.CleanFullCache();

                // Awaited last, so if it fails the catch below runs after the cache has already
                // been cleared.
                await DeliveryViewModel.Instance.SetDeliveryDate(-1, -1, -1);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "OrderPlacedFragment.syncData");
            }
        }


        /// <summary>
        /// Reads a rated flag from the private "pref" preferences. Yes and No both set the flag, so
        /// the dialog is not offered again. Cancel leaves the flag unset, so the prompt returns
        /// after a later qualifying order.
        /// </summary>
        private void showAppRater()
        {
            ISharedPreferences pref = ParentActivity.ApplicationContext.GetSharedPreferences("pref", FileCreationMode.Private);

            bool rated = pref.GetBoolean(ApiUrl.KEY_RATED, false);
            if (!rated)
            {
                Dialog dlg_rater = new Dialog(ParentActivity);
                // A transparent window background leaves only the custom layout's own background
                // visible.
                dlg_rater.Window.SetBackgroundDrawableResource(global::Android.Resource.Color.Transparent);
                dlg_rater.SetContentView(Resource.Layout.Custom_Dialog_AppRater);

                Button cancelBtn = dlg_rater.FindViewById<Button>(Resource.Id.rating_dialog_cancel);
                cancelBtn.Click += delegate
                {
                    dlg_rater.Dismiss();
                };

                Button yesBtn = dlg_rater.FindViewById<Button>(Resource.Id.rating_dialog_yes);
                yesBtn.Click += delegate
                {
                    // The review page is opened by package name before the flag is stored.
                    CrossStoreReview.Current.OpenStoreReviewPage(Xamarin.Essentials.AppInfo.PackageName);

                    ISharedPreferencesEditor editor = pref.Edit();
                    editor.PutBoolean(ApiUrl.KEY_RATED, true);
                    // Commit writes the flag synchronously before the dialog closes.
                    editor.Commit();
                    dlg_rater.Dismiss();
                };

                Button noBtn = dlg_rater.FindViewById<Button>(Resource.Id.rating_dialog_no);
                noBtn.Click += delegate
                {
                    ISharedPreferencesEditor editor = pref.Edit();
                    editor.PutBoolean(ApiUrl.KEY_RATED, true);
                    editor.Commit();
                    dlg_rater.Dismiss();
                };

                // A tap outside the dialog does not close it.
                dlg_rater.SetCanceledOnTouchOutside(false);
                dlg_rater.Show();
            }
        }

        private void BtnDetail_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the account screen with the extras Type = 3 and ShowDetail = true, which
                // that activity reads.
                Intent i = new Intent(ParentActivity, typeof(MyAccountActivity));
                i.PutExtra("Type", 3);
                i.PutExtra("ShowDetail", true);
                StartActivity(i);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "OrderPlacedFragment.BtnDetail_Click");
            }
        }

        private void BtnContinue_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(ParentActivity, typeof(MainActivity));
                // With ClearTop, any activities above an existing MainActivity in the task are
                // closed, so going back does not return to this confirmation.
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                StartActivity(intent);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "OrderPlacedFragment.BtnContinue_Click");
            }
        }
    }
}
