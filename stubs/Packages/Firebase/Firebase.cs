// Stand-in for the Firebase bindings Xamarin.Firebase.Common and .Iid: the app and an instance id (analytics: FirebaseAnalytics.cs).
using System;
using Android.Content;

namespace Firebase
{
    public sealed class FirebaseApp : Java.Lang.Object
    {
        static FirebaseApp instance;

        public static FirebaseApp InitializeApp(Context context) => instance ??= new FirebaseApp();
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        public string Token { get; } = Guid.NewGuid().ToString("N");
    }

    public class FirebaseInstanceIdService : Android.App.Service
    {
        // Started by Firebase, never bound.
        public override Android.OS.IBinder OnBind(Intent intent) => null;

        public virtual void OnTokenRefresh()
        {
        }
    }
}
