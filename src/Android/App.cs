using System;
using Android.App;
using Android.Content;
using QUARENEX.Mobiles.Android.LocationHandler;
using QUARENEX.Mobiles.Android.Services;

namespace QUARENEX.Mobiles.Android
{
    /// <summary>
    /// The application: owns the connection to the location service the driver screens listen
    /// to.
    /// </summary>
    [Application]
    public class App : Application
    {
        static LocationServiceConnection locationServiceConnection;

        public static App Current { get; private set; }

        /// <summary>
        /// Raised once the location service is bound; LocationService is set by then.
        /// </summary>
        public event EventHandler<ServiceConnectedEventArgs> LocationServiceConnected;

        public LocationService LocationService => locationServiceConnection?.Binder?.Service;

        public override void OnCreate()
        {
            base.OnCreate();
            Current = this;
        }

        /// <summary>
        /// Starts the location service and binds to it; later calls, once bound, raise
        /// LocationServiceConnected again for the screens that subscribed since.
        /// </summary>
        public static void StartLocationService()
        {
            if (locationServiceConnection != null)
            {
                if (locationServiceConnection.Binder != null)
                {
                    Current?.LocationServiceConnected?.Invoke(locationServiceConnection, new ServiceConnectedEventArgs { Binder = locationServiceConnection.Binder });
                }
                return;
            }

            var intent = new Intent(Context, typeof(LocationService));
            Context.StartService(intent);

            locationServiceConnection = new LocationServiceConnection();
            locationServiceConnection.ServiceConnected += (sender, e) => Current?.LocationServiceConnected?.Invoke(sender, e);
            Context.BindService(intent, locationServiceConnection, Bind.AutoCreate);
        }
    }
}
