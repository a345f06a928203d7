/*
 * Android calls OnServiceConnected after a bind succeeds. It keeps the binder, starts the
 * service's location updates and raises ServiceConnected; OnServiceDisconnected clears the binder.
 */
using System;
using Android.Content;
using Android.OS;

namespace QUARENEX.Mobiles.Android.LocationHandler
{
    /// <summary>
    /// Keeps the binder of the location service once it is connected, and starts its updates.
    /// </summary>
    public class LocationServiceConnection : Java.Lang.Object, IServiceConnection
    {
        public event EventHandler<ServiceConnectedEventArgs> ServiceConnected;

        public LocationServiceBinder Binder { get; private set; }

        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            // A binder of any other type leaves Binder null: updates do not start and no event is
            // raised.
            Binder = service as LocationServiceBinder;
            if (Binder == null)
            {
                return;
            }

            Binder.Service.StartLocationUpdates();
            ServiceConnected?.Invoke(this, new ServiceConnectedEventArgs { Binder = service });
        }

        public void OnServiceDisconnected(ComponentName name)
        {
            Binder = null;
        }
    }
}
