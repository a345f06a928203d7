/*
 * Hosts the cart fragment. On open, it sends the user to DeliverOnActivity to pick a delivery slot
 * when delivery settings exist, no date has been chosen and the cart is not updating an existing
 * order. An OK result from the slot picker is routed back to the fragment: the normal request code
 * refreshes the cart data, and the update-order code triggers the fragment's last-order update.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Fragments;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;
using System;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(Theme = "@style/AppTheme.MainGF", Label = "", ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class CartActivity: BaseActivity
    {
        ImageButton btnBack;

        CartFragment cartFragment;

        /// <summary>
        /// Request codes passed to StartActivityForResult and matched in OnActivityResult. This
        /// class starts only 42, but a result for 43 is still handled below.
        /// </summary>
        public const int NORMAL_DELIVERON_REQUEST_CODE = 42;
        public const int UPDATEORDER_DELIVERON_REQUEST_CODE = 43;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_cart);

            initControls();

            DeliverySettingsModel modelassign = Models.DeliveryViewModel.Instance.DeliverySettingsModel;
            // ask for a delivery slot when none is chosen yet
            if (modelassign != null && string.IsNullOrEmpty(modelassign.DeliveryDate) && !Models.ClientShoppingCartViewModel.Instance.CartRenderModel.cart.IsOrderUpdateMode)
            {
                Intent intentassign = new Intent(this, typeof(DeliverOnActivity));
                StartActivityForResult(intentassign, NORMAL_DELIVERON_REQUEST_CODE);
            }
        }

        void initControls()
        {
            // The as-cast yields null if the layout's fragment is not a CartFragment;
            // OnActivityResult checks for this before using it.
            cartFragment = SupportFragmentManager.FindFragmentById(Resource.Id.cartFragment) as CartFragment;
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnBack.Click += BtnBack_Click;
        }

        private void BtnBack_Click(object sender, EventArgs e)
        {
            this.Finish();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                // Cancelled or failed results are ignored, which leaves the cart unchanged.
                if (resultCode == Result.Ok)
                {
                    if (requestCode == NORMAL_DELIVERON_REQUEST_CODE)
                    {
                        if (cartFragment != null)
                        {
                            cartFragment.UpdateData();
                        }
                    }
                    else if (requestCode == UPDATEORDER_DELIVERON_REQUEST_CODE)
                    {
                        if (cartFragment != null)
                        {
                            cartFragment.LastOrderUpdate();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(this, this, ex, "MainActivity.OnActivityResult");
            }
        }
    }
}
