/*
 * Shows a static about screen in portrait. After the shared setup in BaseActivity.OnCreate it
 * inflates the activity_aboutus layout and wires up the back button. Tapping that button finishes
 * the activity and returns to the screen that launched it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using Com.Bumptech.Glide;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;
using Newtonsoft.Json;
using System;
using Xamarin.Facebook;
using Object = Java.Lang.Object;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(Theme = "@style/AppTheme.MainGF", Label = "", ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class AboutUsActivity : BaseActivity
    {
        ImageButton btnBack;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // base.OnCreate must run first so that the shared store client, its error handlers and
            // the one-time SDK setup exist before the layout loads.
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_aboutus);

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
