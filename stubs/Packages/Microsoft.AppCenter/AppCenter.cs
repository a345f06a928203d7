// Stand-in for Microsoft.AppCenter (with .Analytics and .Crashes): no telemetry service here, so Start does nothing.
using System;

namespace Microsoft.AppCenter
{
    public class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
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
