/*
 * Carries the raw IBinder of a newly connected service to ServiceConnected handlers.
 */
using System;
using Android.OS;

namespace QUARENEX.Mobiles.Android.LocationHandler
{
    public class ServiceConnectedEventArgs : EventArgs
    {
        public IBinder Binder { get; set; }
    }
}
