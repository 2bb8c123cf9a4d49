/*
 * Appends timestamped lines to a daily text file under the folder that
 * DataCenter.PlatformInfo.Path_ProgramData gives. It creates the directory and file when they are
 * missing, and swallows every exception so that logging never fails the caller.
 */
using System;
using System.IO;
namespace UC_True_Color
{
    class Log
    {
        private static object Liblocker = new object();
        private static string sLibLogPath = string.Format(@"{0}\MSI Center\True Color\True Color{1}.txt", DataCenter.PlatformInfo.Path_ProgramData, DateTime.Now.ToString("yyyy_MM_dd"));
        /// <summary>
        /// 5 * 1024 * 1024 = 5,242,880 bytes; a file strictly larger than this is deleted and
        /// recreated empty before the append, so earlier lines are lost rather than rotated.
        /// </summary>
        private static int Log_MaxSize = 5 * 1024 * 1024;
        public static void LibLogWriter(string sMessage, bool bFailed = false)
        {
            try
            {
                // Rebuilt on each call so a new file starts when the date changes.
                sLibLogPath = string.Format(@"{0}PELRAVEL Center\True Color\True Color_{1}.txt", DataCenter.PlatformInfo.Path_ProgramData, DateTime.Now.ToString("yyyy_MM_dd"));
                // The lock serialises the size check, the file creation and the appends from the
                // worker threads.
                lock (Liblocker)
                {
                    // Only a missing file causes its directory to be created.
                    if (!File.Exists(sLibLogPath))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(sLibLogPath));
                        using (FileStream fs = File.Create(sLibLogPath))
                        { }
                    }
                    else
                    {
                        FileInfo file = new FileInfo(sLibLogPath);
                        if ((file.Exists == true) && (file.Length > Log_MaxSize))
                        {
                            file.Delete();
                            using (FileStream fs = File.Create(sLibLogPath))
                            { }
                        }
                    }

                    // Lines take the form "timestamp | message", with "[ERROR] " before the
                    // message when bFailed is true; the writer is opened and disposed on every
                    // call.
                    TextWriter tw = TextWriter.Synchronized(File.AppendText(sLibLogPath));

                    if (bFailed)
                        tw.WriteLine(string.Format("{0} | [ERROR] {1}", DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss.fff"), sMessage));
                    else
                        tw.WriteLine(string.Format("{0} | {1}", DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss.fff"), sMessage));

                    tw.Flush();
                    tw.Dispose();
                    tw.Close();
                }
            }
            catch { }
        }
    }
}
