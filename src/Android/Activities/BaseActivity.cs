/*
 * Provides the lifecycle logic that each screen inherits. On creation it makes sure the shared
 * StoreClient singleton exists, subscribes the activity to the client's error and failure events,
 * and runs app-wide initialization once per process. OnStop and OnStart together track when the
 * app went to the background; on the next return to the foreground the store-lock state is
 * reloaded and an update check runs. Network failures raise one reusable dialog that offers to
 * open the store website. Helpers also toggle a loading overlay and request location permission.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Infrastructure;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Services;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Store;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;
using AlertDialog = Android.App.AlertDialog;
using AndroidX.AppCompat.App;
using Xamarin.Facebook;
using Firebase;
using Android.Text;
using Android.Text.Util;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Android.Runtime;

namespace QUARENEX.Mobiles.Android.Activities
{
    /**
     * main activity extended by all other activities
     **/
    public class BaseActivity : AppCompatActivity
    {
        /// <summary>
        /// This field is static, so all activities in the process share it. Initialize sets it to
        /// false after the first SDK setup, so later activities skip the AppCenter, Facebook,
        /// Firebase and device-info initialization.
        /// </summary>
        public static bool RunOnce = true;

        private const int RequestCheckSettings = 1;

        /// <summary>
        /// This view is not assigned here; subclasses must set it. ShowLoadingOverlay and
        /// HideLoadingOverlay swallow the exception raised when it is null and change nothing.
        /// </summary>
        public View LoadingOverlay;
        public ICallbackManager callbackManager;
        
        public bool MainLauncher { get; set; }
       
        /// <summary>
        /// Set when the activity stops without window focus, and cleared on the next OnStart. The
        /// foreground checks therefore run once per return from the background, not on every start.
        /// </summary>
        bool isAppWentToBg = false;
        bool isWindowFocused = false;
        /// <summary>
        /// Built lazily in Instance_OnFailed and reused for later failures, so repeated failures do
        /// not stack dialogs.
        /// </summary>
        AlertDialog alert = null;
      
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Mirrors the subscription made in OnCreate. StoreClient.Instance is a shared
            // singleton, so without this step it would keep referencing the destroyed activity and
            // call its dialog handlers.
            StoreClient.Instance.OnError -= Instance_OnError;
            StoreClient.Instance.OnFailed -= Instance_OnFailed;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                
                //create StoreClient instance
                if (!StoreClient.HasInstance())
                {
                    Custom.TLS.AndroidCustomClientHandler noSSLHandler = new Custom.TLS.AndroidCustomClientHandler();
                    noSSLHandler.AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate;
                    noSSLHandler.AllowAutoRedirect = false;
                    StoreClient.CreateInstance(noSSLHandler);
                }
                
                //let tablets rotate freely
                if (DeviceInfoFactory.IsTablet)
                {
                    // FullSensor lets tablets rotate to any orientation, overriding the portrait
                    // lock declared on subclass Activity attributes.
                    RequestedOrientation = global::Android.Content.PM.ScreenOrientation.FullSensor;
                }
               
                // Handlers are added per activity instance and removed in OnDestroy, so a running
                // activity reports the client's errors and failures through its own dialogs.
                StoreClient.Instance.OnError += Instance_OnError;
                StoreClient.Instance.OnFailed += Instance_OnFailed;

                Initialize();
            }
            catch (Exception ex)
            {
                // Any failure during setup is shown as an error dialog tagged with this method
                // name instead of crashing the activity.
                DialogHelper.ShowErrorDialog(this, this, ex, "BaseActivity.OnCreate");
            }
        }

        protected override void OnStart()
        {
            applicationWillEnterForeground();
            base.OnStart();
        }

        protected override void OnStop()
        {
            base.OnStop();
            applicationDidEnterBackground();
        }

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            // Recorded so that applicationDidEnterBackground marks the app as backgrounded only if
            // this window had already lost focus when it stopped.
            isWindowFocused = hasFocus;

            base.OnWindowFocusChanged(hasFocus);
        }

        private void applicationWillEnterForeground()
        {
            // Acts only after a stop that marked the app as backgrounded. The flag is cleared
            // first, so the lock check and the update check run once per return.
            if (isAppWentToBg)
            {
                isAppWentToBg = false;
                //check store disabled for today
                CheckStoreDisabledByCandleLighting();

                UpdateAppHelper.CheckUpdate(this);
            }
        }

        public void applicationDidEnterBackground()
        {
            if (!isWindowFocused)
            {
                isAppWentToBg = true;
            }
        }
        //Used for the 10min Candle Lighting.
        public async void CheckStoreDisabledByCandleLighting()
        {
            // Repeats the lazy StoreClient creation from OnCreate, so a client exists before the
            // work context is loaded.
            if (!StoreClient.HasInstance())
            {
                Custom.TLS.AndroidCustomClientHandler noSSLHandler = new Custom.TLS.AndroidCustomClientHandler();
                noSSLHandler.AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate;
                noSSLHandler.AllowAutoRedirect = false;
                StoreClient.CreateInstance(noSSLHandler);
            }
            WorkContext workcontext = WorkContext.Instance;
            // Because the method is async void, callers cannot await it. Any blocking dialog
            // appears only after the work context has finished loading.
            await workcontext.LoadWorkContextAsync();

            if (workcontext.IsSiteLock)
            {
                // When the site is locked, an empty server message falls back to the built-in
                // closed-store text; otherwise the server's own message is shown.
                if (string.IsNullOrEmpty(workcontext.LockMessage))
                {
                    DialogHelper.ShowBlockingDialog(this, "Our store is closed in honor of Shabbos. Please visit us again after Shabbos.");
                }
                else
                {
                    DialogHelper.ShowBlockingDialog(this, workcontext.LockMessage);
                }
            }
        }

        /// <summary>
        /// Unlike CheckStoreDisabledByCandleLighting, this method shows the blocking dialog without
        /// checking IsSiteLock, and it does not create the StoreClient first.
        /// </summary>
        public async void ShowClosedStoreMessage()
        {
            WorkContext workcontext = WorkContext.Instance;
            await workcontext.LoadWorkContextAsync();
            if (string.IsNullOrEmpty(workcontext.LockMessage))
            {
                DialogHelper.ShowBlockingDialog(this, "Our store is closed in honor of Shabbos. Please visit us again after Shabbos.");
            }
            else
            {
                DialogHelper.ShowBlockingDialog(this, workcontext.LockMessage);
            }
        }

        private void Initialize()
        {
            if (RunOnce)
            {
                AppCenter.Start(StoreTheme.AppCenterId,
                   typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Crashes));
                FacebookSdk.SdkInitialize(Application.Context);
                FacebookSdk.ApplicationId = StoreTheme.FacebookId;
                FirebaseApp.InitializeApp(Application.Context);
                DeviceInfoService.Instance.Initialize(CustomerDeviceType.Android, DeviceInfoFactory.VersionName, DeviceInfoFactory.IsTablet);
                RunOnce = false;
            }
            try
            {
                // Global setup runs only when the shared ApplicationContext has neither started
                // nor finished initializing, so later activities skip it.
                if (!QUARENEX.Mobiles.Services.Contexts.ApplicationContext.Instance.IsStartInitialize && !QUARENEX.Mobiles.Services.Contexts.ApplicationContext.Instance.IsInitialized)
                {
                    // MapperConfiguration.Configure runs on a thread-pool thread and may still be
                    // running while the themes and ApplicationContext initialize below. Its errors
                    // are caught inside the task because the outer try cannot catch them.
                    Task.Run(() =>
                    {
                        try
                        {
                            MapperConfiguration.Configure();
                        }
                        catch (Exception ex)
                        {
                            DialogHelper.ShowErrorDialog(this, this, ex, "BaseActivity.Initialize.MapperConfiguration");
                        }
                    });
                    CustomThemes.Init();
                    QUARENEX.Mobiles.Services.Contexts.ApplicationContext.Instance.Initialize();
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(this, this, ex, "BaseActivity.Initialize");
            }
        }
        
        private void Instance_OnError(Exception ex, string methodName)
        {
            DialogHelper.ShowErrorDialog(this, this, ex, methodName);
        }

        private void Instance_OnFailed(object sender, EventArgs e)
        {
            // All dialog work is posted to the UI thread, because Android views must be touched
            // there.
            RunOnUiThread(() =>
            {
                try
                {
                    // The first failure builds the dialog. Later failures dismiss the existing
                    // dialog and show it again, so each activity has at most one failure dialog.
                    if (alert == null)
                    {
                        string text = "Please check internet connection on the device. If it does not help, attempt working with store website.\n\n" + ApiUrl.ServerUrl;

                        SpannableString spannable = new SpannableString(text);
                        Linkify.AddLinks(spannable, MatchOptions.All);

                        AlertDialog.Builder builder1 = new AlertDialog.Builder(this);
                        alert = builder1.Create();
                        alert.SetTitle("We Are Sorry");
                        alert.SetMessage(spannable);
                        // SetButton2 is the negative button and only closes the dialog. SetButton
                        // is the positive button and opens ApiUrl.ServerUrl in an external viewer
                        // through an ACTION_VIEW intent.
                        alert.SetButton2("OK", (c, ev) =>
                        {
                        });
                        alert.SetButton("GO TO WEBSITE", (c, ev) =>
                        {
                            var uri = global::Android.Net.Uri.Parse(ApiUrl.ServerUrl);
                            Intent intent = new Intent(Intent.ActionView, uri);
                            StartActivity(intent);
                        });
                    }
                    else
                    {
                        alert.Dismiss();
                    }
                    alert.Show();
                }
                catch (Exception)
                {
                }
            });
        }
        
        #region Loading Overlay
        public void ShowLoadingOverlay()
        {
            try
            {
                LoadingOverlay.Visibility = ViewStates.Visible;
            }
            catch (Exception)
            {
            }
        }

        public void HideLoadingOverlay()
        {
            try
            {
                LoadingOverlay.Visibility = ViewStates.Gone;
            }
            catch (Exception)
            {
            }
        }
        #endregion
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
        {
            // The Permissions plugin receives the results first so that its pending permission
            // requests complete; the platform handler runs afterwards.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == RequestCheckSettings)
                if (resultCode != Result.Ok)
                {

                }
        }

        protected async Task<bool> RequestPermissionsAsync()
        {
            // Returns true at once when location access is already granted. Otherwise it requests
            // access once and returns false unless the result for Location is Granted.
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
            if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                System.Console.WriteLine("Currently does not have Location permissions, requesting permissions");

                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);

                if (results[Permission.Location] != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    System.Console.WriteLine("Location permission denied, can not get positions async.");
                    return false;
                }
            }
            return true;
        }
    }
}
