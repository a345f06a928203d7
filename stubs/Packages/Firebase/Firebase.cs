// Stand-in for the Firebase bindings (Xamarin.Firebase.Common, .Analytics, .Iid): the app, its analytics events kept in memory, an instance id.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Firebase
{
    public sealed class FirebaseApp : Java.Lang.Object
    {
        static FirebaseApp instance;

        public static FirebaseApp InitializeApp(Context context) => instance ??= new FirebaseApp();
    }
}

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly FirebaseAnalytics instance = new FirebaseAnalytics();
        internal static readonly List<(string Name, Bundle Parameters)> Events = new List<(string, Bundle)>();
        bool enabled = true;
        long sessionTimeout = 1800000;

        public static FirebaseAnalytics GetInstance(Context context) => instance;

        public void SetAnalyticsCollectionEnabled(bool enabled) => this.enabled = enabled;

        public void SetSessionTimeoutDuration(long milliseconds) => sessionTimeout = milliseconds;

        public void LogEvent(string name, Bundle parameters)
        {
            if (!enabled)
                return;
            lock (Events)
                Events.Add((name, parameters));
        }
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
        public virtual void OnTokenRefresh()
        {
        }
    }
}
