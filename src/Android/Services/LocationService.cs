/*
 * A bound Android service that, once StartLocationUpdates is called, registers itself with the
 * system location manager for GPS updates and raises LocationChanged with each Location it
 * receives. OnBind gives each binding client a LocationServiceBinder built around this same
 * instance.
 */
using System;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using QUARENEX.Mobiles.Android.LocationHandler;

namespace QUARENEX.Mobiles.Android.Services
{
    /// <summary>
    /// Listens to the GPS and passes each fix on through LocationChanged.
    /// </summary>
    [Service]
    public class LocationService : Service, ILocationListener
    {
        /// <summary>
        /// Null until StartLocationUpdates first runs; once it is set, a second call returns early
        /// instead of registering the listener again.
        /// </summary>
        LocationManager locationManager;

        public event EventHandler<LocationChangedEventArgs> LocationChanged;

        public override IBinder OnBind(Intent intent)
        {
            return new LocationServiceBinder(this);
        }

        /// <summary>
        /// A fix every two seconds at most, whatever the distance moved.
        /// </summary>
        public void StartLocationUpdates()
        {
            if (locationManager != null)
            {
                return;
            }
            locationManager = (LocationManager)GetSystemService(LocationService);
            locationManager.RequestLocationUpdates(LocationManager.GpsProvider, 2000, 0, this);
        }

        public void OnLocationChanged(Location location)
        {
            // When no handler is attached, the fix is dropped.
            LocationChanged?.Invoke(this, new LocationChangedEventArgs(location));
        }

        /// <summary>
        /// Provider and status changes are ignored; these empty members are here only to satisfy
        /// ILocationListener.
        /// </summary>
        public void OnProviderDisabled(string provider)
        {
        }

        public void OnProviderEnabled(string provider)
        {
        }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {
        }
    }
}
