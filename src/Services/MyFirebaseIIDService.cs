/*
 * Android service that receives Firebase instance-ID refresh intents. It reports the device's push
 * token to the store backend through StoreClient, together with device and platform details and
 * the signed-in customer's email.
 */
using Firebase.Iid;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Services;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Store;
using System;

namespace QUARENEX.Mobiles.Services
{
    [global::Android.App.Service(Exported = true), global::Android.App.IntentFilter(new String[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseIIDService : FirebaseInstanceIdService
    {
        const string TAG = "MyFirebaseIIDService";
        private static string _refreshedToken = null;

        // Caches the first non-empty token. While the cache is empty, each read asks
        // FirebaseInstanceId again, and a thrown exception leaves it null for the next attempt.
        public static string RefreshedToken
        {
            get
            {
                if (string.IsNullOrEmpty(_refreshedToken))
                {
                    try {
                        _refreshedToken = FirebaseInstanceId.Instance.Token;
                    } catch (Exception) {
                    }
                }
                return _refreshedToken;
            }
        }

        public override void OnTokenRefresh()
        {
            var refreshedToken = RefreshedToken;
            SendRegistrationToServer();
        }

        // appCenterGuid12Characters carries the customer's email when a customer is signed in and
        // null otherwise. The device token can also be null if it could not be read.
        public static void SendRegistrationToServer()
        {
            string appCenterGuid12Characters = null;

            DeviceInfoService da = DeviceInfoService.Instance;
            var deviceToken = RefreshedToken;
            var platformInfo = da.GetPlatformInfo();

            if (WorkContext.Instance.Customer != null) {
                appCenterGuid12Characters = WorkContext.Instance.Customer.Email;
            }

            StoreClient.Instance.UpdateNotificationDeviceInfo(appCenterGuid12Characters, CustomerDeviceType.Android, da.GetFullDeviceInfo(), deviceToken, platformInfo);
        }
    }
}
