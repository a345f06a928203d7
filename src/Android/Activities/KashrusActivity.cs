/*
 * Displays the static kashrus page in portrait on top of BaseActivity's shared setup. Its only
 * control is a back button, and tapping it finishes the activity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using QUARENEX.Mobiles.Android.Custom;
using System;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(Theme = "@style/AppTheme.MainGF", Label = "", ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class KashrusActivity : BaseActivity
    {
        ImageButton btnBack;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_kashrus);

            initControls();
        }

        void initControls()
        {
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnBack.Click += BtnBack_Click;
        }

        private void BtnBack_Click(object sender, EventArgs e)
        {
            // Finishing, rather than starting another activity, removes this screen from the back
            // stack.
            this.Finish();
        }
    }
}
