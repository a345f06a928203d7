// Stand-in for Microsoft.AppCenter (with .Analytics and .Crashes): Start records the app secret and services.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public class AppCenter
    {
        internal static string AppSecret;
        internal static readonly List<Type> Services = new List<Type>();

        public static bool Configured => AppSecret != null;

        public static void Start(string appSecret, params Type[] services)
        {
            AppSecret = appSecret;
            Services.AddRange(services);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
    }
}
