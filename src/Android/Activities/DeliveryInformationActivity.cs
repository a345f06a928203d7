/*
 * Shows the delivery information screen, whose content comes entirely from the deliveryInformation
 * layout. The code only wires the back button, which closes the activity, and looks up the title
 * view without changing it, so the layout's own text is what the user sees.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views.InputMethods;
using Android.Widget;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Helpers;
using Android.Content.Res;
using QUARENEX.Mobiles.Android.Adapters;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize, Theme = "@style/AppTheme.MainGF")]
    public class DeliveryInformationActivity : BaseActivity
    {
        private ImageButton btnBack;

        private TextView txtTitle;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.deliveryInformation);

            initControls();
        }

        private void initControls()
        {
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnBack.Click += BtnBack_Click;
            
            // The reference is kept, but no text is set here, so the title stays as the layout
            // defines it.
            txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
            
        }

        private void BtnBack_Click(object sender, System.EventArgs e)
        {
            // Finishing sets no result, so a caller waiting for one gets Canceled.
            Finish();
        }
    }
}
