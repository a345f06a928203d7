/*
 * Unknown = 0 is the default, followed by ConnectedWifi, ConnectedData and Disconnected = 3.
 */
namespace QUARENEX.Mobiles.Android.Helpers
{
    public enum NetworkState
    {
        Unknown,
        ConnectedWifi,
        ConnectedData,
        Disconnected
    }
}
