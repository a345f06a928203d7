using System;

namespace QUARENEX.Mobiles.Helpers
{
    /// <summary>
    /// Writes caught exceptions to the debug output and the console error stream.
    /// </summary>
    public class Logger
    {
        static Logger _instance;

        public static Logger Instance => _instance ?? (_instance = new Logger());

        Logger()
        {
        }

        public void Exception(Exception ex)
        {
            Exception(ex, null);
        }

        public void Exception(Exception ex, string where)
        {
            var text = string.IsNullOrEmpty(where) ? $"[{DateTime.Now:HH:mm:ss}] {ex}" : $"[{DateTime.Now:HH:mm:ss}] {where}: {ex}";
            System.Diagnostics.Debug.WriteLine(text);
            Console.Error.WriteLine(text);
        }
    }
}
