using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Xamarin.Essentials;

namespace QUARENEX.Mobiles.Android.Helpers
{
    public static class DeviceInfoFactory
    {
        /// <summary>
        /// The versionName of the app's manifest, e.g. "1.0".
        /// </summary>
        public static string VersionName => AppInfo.VersionString;

        /// <summary>
        /// The versionCode of the app's manifest, the whole number the store's app versions are.
        /// </summary>
        public static int VersionCode => Application.Context.PackageManager.GetPackageInfo(AppInfo.PackageName, PackageInfoFlags.None).VersionCode;

        /// <summary>
        /// Large and extra-large screens count as tablets.
        /// </summary>
        public static bool IsTablet
        {
            get
            {
                var screenSize = Application.Context.Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask;
                return screenSize >= ScreenLayout.SizeLarge;
            }
        }
    }
}
