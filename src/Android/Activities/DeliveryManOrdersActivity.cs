/*
 * Hosts the delivery orders screen and keeps the display on while it is visible.
 * InitLocationManager starts the app's location service directly when fine-location permission is
 * already held, and otherwise asks for it. A refusal shows an OK dialog that closes the screen.
 * The public IsDialogShown and IsSyncRequired flags expose the state of this permission flow to
 * other code.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using QUARENEX.Mobiles.Android.Fragments;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Android.Helpers;
using AndroidX.Core.Content;
using Android;
using Android.Service.Media;
using QUARENEX.Mobiles.Android.LocationHandler;
using QUARENEX.Mobiles.Android.Services;
using PCLCrypto;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(Theme = "@style/AppTheme.MainGF", Label = "", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class DeliveryManOrdersActivity : BaseActivity
    {
        ImageButton btnBack;
        /// <summary>
        /// True while the permission prompt or the refusal dialog is open. It is reset when the
        /// prompt returns and again when OK is tapped.
        /// </summary>
        public bool IsDialogShown;
        /// <summary>
        /// Starts true and becomes false once a permission request completes, whatever the answer.
        /// It stays true when permission was already granted.
        /// </summary>
        public bool IsSyncRequired = true;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_delivery_man_orders);

            initControls();

            Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
        }

        void initControls()
        {
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnBack.Click += BtnBack_Click;
        }

        private void BtnBack_Click(object sender, EventArgs e)
        {
            Finish();
        }

        public void InitLocationManager()
        {
            try
            {
                // Tracking is skipped only when both the trip track is finished and store arrival
                // is recorded; either flag being false is enough to proceed.
                if (!DeliveryManViewModel.Instance.DeliveryTripTrackFinished
                    || !DeliveryManViewModel.Instance.IsDriverStoreArrived)
                {

                    if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.AccessFineLocation) == global::Android.Content.PM.Permission.Granted)
                    {
                        App.StartLocationService();
                    }
                    else
                    {

                        IsDialogShown = true;
                        RequestPermissionsAsync().ContinueWith(r =>
                        {
                            IsDialogShown = false;
                            if (r.Result)
                            {
                                App.StartLocationService();
                            }
                            else
                            {
                                IsDialogShown = true;
                                // ContinueWith is given no scheduler, so the dialog is posted to
                                // the UI thread explicitly.
                                RunOnUiThread(() =>
                                {
                                    DialogHelper.ShowConfirmDialogWithOK(this, "Please allow your Location Permission in your device settings to make this functionality working correctly.", (object sender, global::Android.Content.DialogClickEventArgs obj) =>
                                    {
                                        IsDialogShown = false;
                                        Finish();
                                    });
                                });
                            }
                            IsSyncRequired = false;
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(this, this, ex, "DeliveryManOrdersActivity.InitLocationManager");
            }
        }
    }
}
