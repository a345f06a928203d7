// Stand-in for the ZXing.Net.Mobile package (not served for this platform): the scanner reads the code the person holds before the device's camera; the result is the served ZXing.Net's.
using System.Threading.Tasks;
using Android.App;
using Android.Device;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        /// <summary>
        /// The package draws its camera screen over the app's activities; this stand-in has none to draw.
        /// </summary>
        public static void Initialize(Application app)
        {
        }

        /// <summary>
        /// Waits until a code is before the camera and gives it as read.
        /// </summary>
        public async Task<Result> Scan()
        {
            var code = await Camera.ReadCodeAsync();
            return new Result(code, null, null, BarcodeFormat.All_1D);
        }
    }
}
