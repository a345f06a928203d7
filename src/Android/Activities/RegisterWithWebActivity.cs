/*
 * Inflates the registration layout and wires its back button to Finish, which closes this screen
 * and returns to the activity that opened it.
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
    public class RegisterWithWebActivity : BaseActivity
    {
        ImageButton btnBack;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_register_with_web);

            initControls();
        }

        void initControls()
        {
            // A layout without btnBack makes FindViewById return null, so the Click subscription
            // would throw.
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnBack.Click += BtnBack_Click;
        }

        private void BtnBack_Click(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
