/*
 * Inflates its layout and wires the back button. Tapping the button calls Finish, which closes
 * this screen and returns to the activity beneath it.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(Theme = "@style/AppTheme.MainGF", Label = "", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class CheckZipCodeActivity : BaseActivity
    {
        ImageButton btnBack;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_check_zip_code);

            initControls();
        }

        void initControls()
        {
            // The layout must contain an ImageButton with id btnBack; otherwise FindViewById gives
            // null and the Click subscription throws.
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnBack.Click += BtnBack_Click;
        }

        private void BtnBack_Click(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
