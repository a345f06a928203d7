/*
 * Logs a named event together with a dictionary of named argument values.
 */
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Services.Analytics
{
    public interface IAnalyticsService
    {
        void LogEvent(string eventType, Dictionary<string, object> eventArgs);
    }
}
