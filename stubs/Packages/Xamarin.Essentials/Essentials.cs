// Stand-in for the Android-only calls of Xamarin.Essentials (the served 1.8.1 throws on them off Android).
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// Does nothing here, whereas Essentials keeps the activity and follows its lifecycle for
        /// later calls.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }

    public static class AppInfo
    {
        public static string PackageName => Application.Context.PackageName;

        public static string VersionString => Application.Context.PackageManager.GetPackageInfo(PackageName, global::Android.Content.PM.PackageInfoFlags.None).VersionName;
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                var metrics = Application.Context.Resources.DisplayMetrics;
                return new DisplayInfo(metrics.WidthPixels, metrics.HeightPixels, metrics.Density);
            }
        }
    }
}
