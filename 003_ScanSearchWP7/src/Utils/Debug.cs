using System;

namespace ScanSearchWP7.Utils
{
    /// <summary>
    /// The app's debug log. Lines go to the debugger output only, like System.Diagnostics.Debug,
    /// whose name this class shares; files that import both namespaces write Utils.Debug.
    /// </summary>
    public static class Debug
    {
        public static void WriteLine(string message)
        {
            System.Diagnostics.Debug.WriteLine(message);
        }

        public static void WriteLine(string format, params object[] args)
        {
            System.Diagnostics.Debug.WriteLine(string.Format(format, args));
        }

        public static void WriteLine(object value)
        {
            System.Diagnostics.Debug.WriteLine(value == null ? "" : value.ToString());
        }

        /// <summary>
        /// Milliseconds of the wall clock, for measuring elapsed times and popup gaps.
        /// </summary>
        public static long GetCurrentTimestampInMs()
        {
            return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
        }
    }
}
