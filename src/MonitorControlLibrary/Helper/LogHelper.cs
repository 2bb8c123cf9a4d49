/*
 * Appends one line per call, stamped with the local time to the millisecond, to a log file in the
 * temp folder, and swallows any error from the write.
 */
using System;
using System.IO;

namespace MonitorControlLibrary.Helper
{
    public static class LogHelper
    {
        private static object locker = new object();
        private static string sLogPath = Path.Combine(Path.GetTempPath(), "MonitorControlLibrary.log");

        public static void Log(string message)
        {
            try
            {
                // The shared lock stops callers in this process from interleaving their appends.
                lock (locker)
                {
                    File.AppendAllText(sLogPath, string.Format("{0} | {1}{2}", DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss.fff"), message, Environment.NewLine));
                }
            }
            catch { }
        }
    }
}
