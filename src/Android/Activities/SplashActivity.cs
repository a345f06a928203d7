/*
 * Launcher screen that prepares app services, stores any push notification payload and then
 * forwards to MainActivity. OnCreate sets up storage, starts the update check and subscribes to
 * its ContinueLoading event. When that event fires, startup proceeds at once if the application
 * context is initialized, or else waits for the context's OnInitialized event. Either path ends in
 * simulateStartup, which opens MainActivity and finishes the splash. The NoHistory flag also keeps
 * the splash off the back stack.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Microsoft.AppCenter.Crashes;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Android.Helpers;
using PerpetualEngine.Storage;
using System;
using System.Collections.Generic;
using QUARENEX.Mobiles.Android.Fragments;
using Xamarin.Essentials;
using QUARENEX.Mobiles.Services;
using QUARENEX.Mobiles.Store;
using QUARENEX.Mobiles.Enums;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(Theme = "@style/AppTheme.SplashGF", MainLauncher = true, Icon = "@drawable/icon_gf", NoHistory = true, ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class SplashActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            MainLauncher = true;

            SimpleStorage.SetContext(ApplicationContext);

            QUARENEX.Mobiles.Android.Helpers.UpdateAppHelper.CheckUpdate(this);
            QUARENEX.Mobiles.Android.Helpers.UpdateAppHelper.ContinueLoading += UpdateAppHelper_ContinueLoading;

            QUARENEX.Mobiles.Services.GitService.Instance.UpdateCurrentAppBranch();

            base.OnCreate(bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);
            checkPushNotificationContent(Intent);
        }

        private void UpdateAppHelper_ContinueLoading(object sender, EventArgs e)
        {
            // Unsubscribing first makes this handler run only once, even if the event is raised
            // again.
            UpdateAppHelper.ContinueLoading -= UpdateAppHelper_ContinueLoading;
            if (!QUARENEX.Mobiles.Services.Contexts.ApplicationContext.Instance.IsInitialized)
            {
                QUARENEX.Mobiles.Services.Contexts.ApplicationContext.Instance.OnInitialized += _applicationContext_OnInitialized;
            }
            else
            {
                simulateStartup();
            }
        }

        /// <summary>
        /// Once the application context has finished its initialization, the OnInitialized event is fired
        /// and we continue the loading process by calling the method simulateStartup();
        /// </summary>
        private void _applicationContext_OnInitialized(object sender, EventArgs e)
        {
            try
            {
                simulateStartup();

                QUARENEX.Mobiles.Services.Contexts.ApplicationContext.Instance.OnInitialized -= _applicationContext_OnInitialized;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(this, this, ex, "BaseActivity._applicationContext_OnInitialized");
            }
        }

        /// <summary>
        /// Method added in case you want to simulate a startup process
        /// </summary>
        private void simulateStartup()
        {
            // Posting to the UI thread keeps the activity start there, whichever thread raised the
            // triggering event.
            RunOnUiThread(() =>
            {
                var intent = new Intent(this, typeof(MainActivity));
                StartActivity(intent);
                Finish();
            });
        }

        private void checkPushNotificationContent(Intent pushIntent)
        {
            // Any failure while reading the extras or saving them is swallowed, so it cannot stop
            // the splash from loading.
            try
            {
                Bundle intentData = pushIntent.Extras;
                if (intentData != null)
                {
                    Dictionary<string, string> dataAccount = new Dictionary<string, string>();
                    // Each extra is read with GetString, which yields null for a value that is not
                    // a string, so such keys are stored with null.
                    foreach (string key in intentData.KeySet())
                    {
                        dataAccount[key] = intentData.GetString(key);
                    }

                    // The JSON goes into the private "pref" preferences, and Commit writes it
                    // synchronously before startup continues.
                    var preferences = ApplicationContext.GetSharedPreferences("pref", FileCreationMode.Private);
                    var editor = preferences.Edit();
                    editor.PutString(ApiUrl.KEY_NOTIFICATIONDATA, JsonHelper.Serialize(dataAccount));
                    editor.Commit();
                }

            }
            catch (Exception)
            {

            }
        }
    }
}
