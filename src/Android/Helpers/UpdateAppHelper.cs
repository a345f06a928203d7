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
    /// Start-up version check: an app whose version code is below the store's minimum Android
    /// version (a whole number) gets a dialog that only leads to the app's store page; otherwise
    /// ContinueLoading is raised.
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
                if (versions != null && int.TryParse(versions.MinimumAndroidVersion, out int minimum) && DeviceInfoFactory.VersionCode < minimum)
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
