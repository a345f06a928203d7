/*
 * Shows the order confirmation layout in portrait after the shared BaseActivity setup. Its only
 * behavior of its own is a back button that finishes the activity and returns to the previous
 * screen.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using QUARENEX.Mobiles.Android.Custom;
using System;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(Theme = "@style/AppTheme.MainGF", Label = "", ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ConfirmOrderActivity : BaseActivity
    {
        ImageButton btnBack;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The shared setup from BaseActivity, including the StoreClient and its error dialogs,
            // must be in place before the layout inflates.
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_confirm_order);

            initControls();
        }

        void initControls()
        {
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnBack.Click += BtnBack_Click;
        }

        private void BtnBack_Click(object sender, EventArgs e)
        {
            this.Finish();
        }
    }
}
