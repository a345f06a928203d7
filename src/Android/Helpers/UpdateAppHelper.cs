using System;
using System.Threading.Tasks;
using Android.Content;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Store;
using Xamarin.Essentials;
using AlertDialog = Android.App.AlertDialog;

namespace QUARENEX.Mobiles.Android.Helpers
{
    /// <summary>
    /// Start-up version check: an app older than the store's minimum Android version gets a
    /// dialog that only leads to the app's store page; otherwise ContinueLoading is raised.
    /// </summary>
    public static class UpdateAppHelper
    {
        public static event EventHandler ContinueLoading;

        public static async void CheckUpdate(BaseActivity activity)
        {
            try
            {
                // Callers subscribe to ContinueLoading after this call returns, and the splash calls
                // this before its base OnCreate has made the client: yielding first lets both happen.
                await Task.Yield();

                AppVersionsModel versions = await StoreClient.Instance.GetAppVersions();
                if (versions != null && isOlder(DeviceInfoFactory.VersionName, versions.MinimumAndroidVersion))
                {
                    activity.RunOnUiThread(() => showForcedUpdateDialog(activity));
                    return;
                }
            }
            catch (Exception ex)
            {
                global::QUARENEX.Mobiles.Helpers.Logger.Instance.Exception(ex, "UpdateAppHelper.CheckUpdate");
            }

            ContinueLoading?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Missing parts count as 0, so "1.0" is not older than "1.0.0".
        /// </summary>
        private static bool isOlder(string version, string minimumVersion)
        {
            return Version.TryParse(version, out Version current)
                && Version.TryParse(minimumVersion, out Version minimum)
                && normalize(current) < normalize(minimum);
        }

        private static Version normalize(Version v)
        {
            return new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
        }

        private static void showForcedUpdateDialog(BaseActivity activity)
        {
            var builder = new AlertDialog.Builder(activity);
            builder.SetTitle("Update required");
            builder.SetMessage("A new version of the app is available. Please update to continue.");
            builder.SetCancelable(false);
            builder.SetPositiveButton("UPDATE", (s, e) =>
            {
                var uri = global::Android.Net.Uri.Parse("market://details?id=" + AppInfo.PackageName);
                activity.StartActivity(new Intent(Intent.ActionView, uri));
                activity.FinishAffinity();
            });
            builder.Show();
        }
    }
}
