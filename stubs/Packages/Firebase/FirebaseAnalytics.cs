// Stand-in for the Xamarin.Firebase.Analytics binding (not served): there is no analytics service here, so events go nowhere.
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public class FirebaseAnalytics
    {
        static readonly FirebaseAnalytics Instance = new FirebaseAnalytics();

        public static FirebaseAnalytics GetInstance(Context context) => Instance;

        public void SetAnalyticsCollectionEnabled(bool enabled)
        {
        }

        public void SetSessionTimeoutDuration(long milliseconds)
        {
        }

        public void LogEvent(string name, Bundle parameters)
        {
        }
    }
}
