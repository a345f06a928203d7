/*
 * Shows a static contact screen from the contactus layout, and its only behaviour is a back button
 * that closes the activity and returns to whichever screen started it.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize, Theme = "@style/AppTheme.MainGF")]
    public class ContactUsActivity : BaseActivity
    {
        private ImageButton btnBack;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            SetContentView(Resource.Layout.contactus);

            initControls();
        }

        private void initControls()
        {
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            // The handler is attached once in OnCreate, and Finish closes this screen without
            // setting any activity result.
            btnBack.Click += BtnBack_Click;
        }

        private void BtnBack_Click(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
