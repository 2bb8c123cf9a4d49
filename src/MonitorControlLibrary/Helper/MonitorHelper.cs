using System.Collections.Generic;

namespace MonitorControlLibrary.Helper
{
    /// <summary>
    /// Detection over the shared MonitorUnit, for MonitorDetector.
    /// </summary>
    public static class MonitorHelper
    {
        private static string lastModels = "";

        public static void Initialize()
        {
            MonitorUnit.GetInstance().Initialize();
        }

        public static bool IsDetected()
        {
            return MonitorUnit.GetInstance().GetMonitors() > 0;
        }

        /// <summary>
        /// Compares the attached models with those of the previous check.
        /// </summary>
        public static bool CheckDeviceChanged()
        {
            string models = string.Join(",", MonitorUnit.GetInstance().GetMonitorModelList() ?? new List<int>());
            bool changed = models != lastModels;
            lastModels = models;
            return changed;
        }
    }
}
