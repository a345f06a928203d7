// Stand-in for the Xamarin.Firebase.Analytics binding (not served): records the events it is given.
using System.Collections.Generic;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public class FirebaseAnalytics
    {
        static readonly FirebaseAnalytics Instance = new FirebaseAnalytics();

        public static List<string> LoggedEvents { get; } = new List<string>();

        public bool CollectionEnabled { get; private set; }
        public long SessionTimeout { get; private set; }

        public static FirebaseAnalytics GetInstance(Context context) => Instance;

        public void SetAnalyticsCollectionEnabled(bool enabled) => CollectionEnabled = enabled;

        public void SetSessionTimeoutDuration(long milliseconds) => SessionTimeout = milliseconds;

        public void LogEvent(string name, Bundle parameters)
        {
            if (CollectionEnabled)
                LoggedEvents.Add(name);
        }
    }
}
