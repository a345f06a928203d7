/*
 * Shows the receipt for one order. The "OrderId" intent extra, 0 when absent, is handed to the
 * embedded ReceiptFragment's SyncData as the screen is created, and the back button closes the
 * screen.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using QUARENEX.Mobiles.Android.Fragments;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(Theme = "@style/AppTheme.MainGF", Label = "", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ReceiptActivity : BaseActivity
    {
        ImageButton btnBack;
        ReceiptFragment receiptFragment;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_receipt);

            initControls();
        }

        void initControls()
        {
            var orderId = Intent.GetIntExtra("OrderId", 0);
            // The fragment must be declared in the layout with id receiptFragment; otherwise the
            // as cast gives null and SyncData throws.
            receiptFragment = SupportFragmentManager.FindFragmentById(Resource.Id.receiptFragment) as ReceiptFragment;
            receiptFragment.SyncData(orderId);

            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnBack.Click += BtnBack_Click;
        }

        private void BtnBack_Click(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
