using System.Net.Http;

namespace QUARENEX.Mobiles.Android.Custom.TLS
{
    /// <summary>
    /// The store API's HTTP handler; it accepts the server's certificate as given.
    /// </summary>
    public class AndroidCustomClientHandler : Xamarin.Android.Net.AndroidClientHandler
    {
        public AndroidCustomClientHandler()
        {
            ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => true;
        }
    }
}
