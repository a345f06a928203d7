/*
 * Shows the delivery-time screen that hosts a DeliverOnFragment and reports back to its caller
 * whether a delivery slot was chosen. On creation it picks delivery or pickup from the store's
 * allowed modes and the customer's saved preference in WorkContext, and titles the screen to
 * match. The title can be refreshed later through UpdateScreenTitle. Closing asks the fragment
 * whether a slot was set and returns Ok or Canceled.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Fragments;
using QUARENEX.Mobiles.Enums;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Services.Contexts;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize, Theme = "@style/AppTheme.MainGF")]
    public class DeliverOnActivity : BaseActivity
    {
        private ImageButton btnBack;

        private TextView txtTitle;

        private DeliverOnFragment deliveryOnFragment;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.deliverOn);

            initControls();
        }

        private void initControls()
        {
            // The fragment comes from the layout, so it can be looked up only after
            // SetContentView. The as cast yields null if the id holds another fragment type, which
            // BtnClose_Click checks for.
            deliveryOnFragment = SupportFragmentManager.FindFragmentById(Resource.Id.deliveryOnFragment) as DeliverOnFragment;

            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnBack.Click += BtnClose_Click;

            txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);

            // Delivery is the default. If the store allows both modes, the customer's own choice
            // wins. If it allows only one, that mode is forced. If it allows neither, the default
            // of Delivery stays. For example, a pickup-only store titles the screen for pickup
            // even if the customer prefers delivery.
            CustomerDeliveryType deliveryType = CustomerDeliveryType.Delivery;

            if (WorkContext.Instance.StoreIsAllowedDelivery && WorkContext.Instance.StoreIsAllowedPickup)
            {
                deliveryType = WorkContext.Instance.Customer.CustomerDeliveryType;
            }
            else if (WorkContext.Instance.StoreIsAllowedDelivery)
            {
                deliveryType = CustomerDeliveryType.Delivery;
            }
            else if (WorkContext.Instance.StoreIsAllowedPickup)
            {
                deliveryType = CustomerDeliveryType.Pickup;
            }

            this.UpdateScreenTitle(deliveryType);
        }

        /// <summary>
        /// It does nothing until initControls has found txtTitle. Any value other than Delivery,
        /// not just Pickup, gets the pickup title.
        /// </summary>
        public void UpdateScreenTitle(CustomerDeliveryType type)
        {
            if (txtTitle != null)
            {
                if (type == CustomerDeliveryType.Delivery)
                {
                    txtTitle.Text = Resources.GetString(Resource.String.deliveryOn_title);
                }
                else
                {
                    txtTitle.Text = Resources.GetString(Resource.String.PickupOn);
                }
            }
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            // The caller gets Ok only when the fragment exists and reports a slot as set. A
            // missing fragment counts as Canceled.
            if (deliveryOnFragment != null && deliveryOnFragment.IsDeliveryOnSet)
            {
                SetResult(Result.Ok);
            }
            else
            {
                SetResult(Result.Canceled);
            }

            Finish();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Any exception from the base result handling is shown in an error dialog instead of
            // ending the activity.
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
            }
            catch(Exception ex)
            {
                Helpers.DialogHelper.ShowErrorDialog(this, this, ex, "DeliverOnActivity.OnActivityResult");
            }
        }
    }
}
