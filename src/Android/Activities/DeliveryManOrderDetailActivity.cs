/*
 * Shows one delivery's detail through an embedded fragment and feeds it live location data.
 * OnCreate loads the fragment with the "DeliveryId" intent extra, keeps the screen on and waits
 * for the app's location service to connect. OnResume starts that service once fine-location
 * permission is held or granted. Every location update is then passed to the fragment, and speed
 * is watched so the altitude is recorded where the device stops after a fast stretch. OnDestroy
 * detaches both handlers so neither App.Current nor the service keeps referencing this activity.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using QUARENEX.Mobiles.Android.Fragments;
using QUARENEX.Mobiles.Android.LocationHandler;
using QUARENEX.Mobiles.Android.Services;
using QUARENEX.Mobiles.Android.Helpers;
using AndroidX.Core.Content;
using Android;
using Android.Graphics;
using Android.Locations;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(Theme = "@style/AppTheme.MainGF", Label = "", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class DeliveryManOrderDetailActivity : BaseActivity
    {
        ImageButton btnBack;
        DeliveryManOrderDetailFragment orderDetailFragment;
        Location lastLocation;
        /// <summary>
        /// Highest speed seen since the last recorded stop, in metres per second as Android reports
        /// Location.Speed. It is 0 at start and -1 after each reset, so any real speed replaces it.
        /// </summary>
        float maxSpeed;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_delivery_man_order_detail);

            initControls();

            //bind location service
            App.Current.LocationServiceConnected += App_LocationServiceConnected;

            Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
        }

        void App_LocationServiceConnected(object sender, ServiceConnectedEventArgs e)
        {
            global::Android.Util.Log.Debug("DeliveryManOrderDetailActivity", "ServiceConnected Event Raised");
            //notifies us of location changes from the system, once however often the event is raised
            App.Current.LocationService.LocationChanged -= HandleLocationChanged;
            App.Current.LocationService.LocationChanged += HandleLocationChanged;
        }

        protected override void OnDestroy()
        {
            App.Current.LocationServiceConnected -= App_LocationServiceConnected;
            // The service is null if it never connected, and then there is no handler to remove.
            if (App.Current.LocationService != null)
            {
                App.Current.LocationService.LocationChanged -= HandleLocationChanged;
            }
            base.OnDestroy();
        }

        void initControls()
        {
            var orderId = Intent.GetIntExtra("DeliveryId", 0);
            // The as cast yields null if the layout holds another fragment type under this id, and
            // the SyncData call would then throw.
            orderDetailFragment = SupportFragmentManager.FindFragmentById(Resource.Id.deliveryManOrderDetail) as DeliveryManOrderDetailFragment;
            orderDetailFragment.SyncData(orderId);

            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnBack.Click += BtnBack_Click;
        }

        private void BtnBack_Click(object sender, EventArgs e)
        {
            Finish();
        }

        public void ResetMaxSpeed()
        {
            maxSpeed = -1;
        }

        public void HandleLocationChanged(object sender, LocationChangedEventArgs e)
        {
            lastLocation = e.Location;
            orderDetailFragment.LastLocation = lastLocation;
            if (lastLocation.Speed > maxSpeed)
            {
                maxSpeed = lastLocation.Speed;
            }

            // Example: speeds 12 then 0.05 give maxSpeed 12 and a gap of 11.95, which is over 10,
            // with a speed under 0.1. The altitude at 0.05 is therefore recorded and maxSpeed
            // resets. Slow movement that never opens a gap over 10 does not trigger it.
            if (Math.Abs(maxSpeed - lastLocation.Speed) > 10 && (float)(lastLocation.Speed) < 0.1)
            {
                maxSpeed = -1;
                orderDetailFragment.CarAltitude = lastLocation.Altitude;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.AccessFineLocation) == global::Android.Content.PM.Permission.Granted)
            {
                App.StartLocationService();
            }
            else
            {
                RequestPermissionsAsync().ContinueWith(r =>
                {
                    if (r.Result)
                    {
                        App.StartLocationService();
                    }
                });
            }
        }
    }
}
