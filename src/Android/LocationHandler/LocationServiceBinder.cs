/*
 * The binder handed to clients that bind to LocationService, giving them the running service
 * instance directly.
 */
using Android.OS;
using QUARENEX.Mobiles.Android.Services;

namespace QUARENEX.Mobiles.Android.LocationHandler
{
    public class LocationServiceBinder : Binder
    {
        public LocationServiceBinder(LocationService service)
        {
            Service = service;
        }

        public LocationService Service { get; }
    }
}
