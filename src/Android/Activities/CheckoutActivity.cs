/*
 * Hosts the checkout screen and titles it from the current customer's delivery type at startup.
 * The back button finishes the activity. UpdateScreenTitle is public and can be called again later
 * to retitle the screen.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Enums;
using QUARENEX.Mobiles.Services.Contexts;
using System;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(Theme = "@style/AppTheme.MainGF", Label = "", ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class CheckoutActivity : BaseActivity
    {
        ImageButton btnBack;
        TextView txtTitle;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_checkout);

            initControls();
        }

        void initControls()
        {
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnBack.Click += BtnBack_Click;

            txtTitle = FindViewById<TextView>(Resource.Id.txtTitle);
            // Reads WorkContext.Instance.Customer directly, so the work context must already hold
            // a customer when this screen opens.
            UpdateScreenTitle(WorkContext.Instance.Customer.CustomerDeliveryType);
        }

        public void UpdateScreenTitle(CustomerDeliveryType type)
        {
            // Does nothing until initControls has found the title view.
            if (txtTitle != null)
            {
                // Pickup gets the step-one title. Every other delivery type falls through to the
                // step-two title.
                if (type == CustomerDeliveryType.Pickup)
                {
                    txtTitle.Text = Resources.GetString(Resource.String.questions3_step1_title);
                }
                else
                {
                    txtTitle.Text = Resources.GetString(Resource.String.questions3_step2_title);
                }
            }
        }

        private void BtnBack_Click(object sender, EventArgs e)
        {
            this.Finish();
        }
    }
}
