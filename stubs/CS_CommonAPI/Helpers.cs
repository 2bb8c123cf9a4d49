// Stand-in for the host application's SDK: its file, JSON and log helpers.
using Newtonsoft.Json;
using System;
using System.IO;

namespace CS_CommonAPI
{
    public static class C_File
    {
        /// <summary>
        /// Empty text when the file is missing.
        /// </summary>
        public static string GetFileContent(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }
    }

    public static class EX_JSON
    {
        public static T JSONDeSerializer<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }

    /// <summary>
    /// The host's log file.
    /// </summary>
    public static class Log
    {
        private static object locker = new object();
        private static readonly string LogPath = Path.Combine(Path.GetTempPath(), "PELRAVEL Center Host.log");

        public static void LibLogWriter(string message, bool failed)
        {
            try
            {
                lock (locker)
                {
                    File.AppendAllText(LogPath, string.Format("{0} | {1}{2}{3}", DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss.fff"), failed ? "[ERROR] " : "", message, Environment.NewLine));
                }
            }
            catch { }
        }
    }
}
