/*
 * Shows the confirmation screen after an existing order is updated. It builds the same store
 * contact line as the order-placed screen. Its data step resets cart, delivery, catalog and
 * recipe-search state, clears the store cache and resets the delivery date. The detail button
 * passes the updated order's id on to the account screen.
 */
using System;

using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Store;
using QUARENEX.Mobiles.Android.Custom;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class OrderUpdatedFragment : BaseFragment
    {
        /// <summary>
        /// Set by the code that creates this fragment and sent as "UpdatedOrderId"; if it is never
        /// set, it stays 0.
        /// </summary>
        public int OrderId;

        private Button btnContinue;
        private Button btnDetail;
        private TextView txtContactMarket;

        //Overrides
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(QUARENEX.Mobiles.Android.Resource.Layout.OrderUpdatedFragment, container, false);
            initControls(view);
            // Not awaited: the view is returned while the resets below continue, and any failure
            // is reported inside syncData.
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
                txtContactMarket = view.FindViewById<TextView>(Resource.Id.txtContactMarket);

                // Same three-way choice as the order-placed screen: name and phone, name only, or
                // phone only. If both are empty, the layout text is left as it is.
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
            catch(Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "OrderUpdatedFragment.initControls");
            }
        }

        private async void syncData()
        {
            try
            {
                // The cart is cleared before UpdateData so that it is reloaded from scratch rather
                // than merged with old items.
                ClientShoppingCartViewModel.Instance.ClearData();
                await ClientShoppingCartViewModel.Instance.UpdateData();

                // The date is emptied before DeliveryChange runs, so that call sees no delivery
                // date.
                DeliveryViewModel.Instance.DeliverySettingsModel.DeliveryDate = "";
                DeliveryViewModel.Instance.DeliveryChange();

                // The flag is set before the catalog is cleared, and the recipe search query is
                // dropped.
                ProductCatalogViewModel.Instance.IsFromConfirmOrder = true;
                ProductCatalogViewModel.Instance.Clear();
                RecipeProductCatalogViewModel.Instance.RecipeSearchQuery = null;

                // These run only after the cart reload has finished, since each await completes
                // before the next line.
                StoreClient.Instance.CleanFullCache();
                await DeliveryViewModel.Instance.SetDeliveryDate(-1, -1, -1);
            }
            catch (Exception ex)
            {
                // A failure at any step skips the steps after it. For example, if UpdateData
                // throws, the delivery, catalog and cache resets do not happen.
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "OrderUpdatedFragment.syncData");
            }
        }

        private void BtnDetail_Click(object sender, EventArgs e)
        {
            try
            {
                Intent i = new Intent(ParentActivity, typeof(MyAccountActivity));
                i.PutExtra("Type", 3);
                i.PutExtra("ShowDetail", true);
                // Carries OrderId so the account screen can find the updated order.
                i.PutExtra("UpdatedOrderId", OrderId);
                StartActivity(i);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "OrderUpdatedFragment.BtnDetail_Click");
            }
        }

        private void BtnContinue_Click(object sender, EventArgs e)
        {
            try
            {
                Intent intent = new Intent(ParentActivity, typeof(MainActivity));
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                StartActivity(intent);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "OrderUpdatedFragment.BtnContinue_Click");
            }
        }
    }
}
