/*
 * Sends analytics events to Firebase on Android. The constructor takes the Firebase instance for
 * the application context, turns collection on and sets the session timeout. LogEvent then packs
 * each argument into a Bundle according to its runtime type and logs the bundle.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Firebase.Analytics;

namespace QUARENEX.Mobiles.Services.Analytics
{
	class AndroidFirebaseAnalyticsService : IAnalyticsService
	{
		private FirebaseAnalytics _firebaseAnalytics;
		public AndroidFirebaseAnalyticsService()
        {
			_firebaseAnalytics = FirebaseAnalytics.GetInstance(global::Android.App.Application.Context);
			_firebaseAnalytics.SetAnalyticsCollectionEnabled(true);
			// The value is in milliseconds, so a session times out after one minute of inactivity.
			_firebaseAnalytics.SetSessionTimeoutDuration(60000);
		}

		public void LogEvent(string eventType, Dictionary<string, object> eventArgs)
		{
			var bundle = new Bundle();
			foreach (var item in eventArgs)
			{
				// Decimal, double and float values go in as doubles, and int and long values go in
				// as longs; any other type, such as bool or short, is sent as its ToString text.
				if (item.Value is decimal || item.Value is double || item.Value is float)
				{
					bundle.PutDouble(item.Key, Convert.ToDouble(item.Value));
				}
				else if (item.Value is int || item.Value is long)
				{
					bundle.PutLong(item.Key, Convert.ToInt64(item.Value));
				}
				else
				{
					bundle.PutString(item.Key, item.Value.ToString());
				}
			}

			_firebaseAnalytics.LogEvent(eventType, bundle);
		}
	}
}
