// Stand-in for the host application, which can't be had here. It does the host's part and no
// more: it reads the settings file named by its argument (host.settings.json when none), writes
// the values that the host keeps for the plug-in, and those of the notebook's own colour software,
// into the registry, starts the plug-in, shows its panel and logs what arrives through
// Transfer_ToUI. It ends the process when its window closes.
using CS_CommonAPI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Host
{
    public static class Host
    {
        public class Settings
        {
            public int ComponentID;
            public Struct_PlatformInfo PlatformInfo;
            /// <summary>Component\True Color\Version</summary>
            public string Version;
            /// <summary>Values of Component\True Color\Data</summary>
            public Dictionary<string, string> Data;
            /// <summary>Values of SyncData</summary>
            public Dictionary<string, string> SyncData;
            /// <summary>DWORD values by key under HKEY_CURRENT_USER</summary>
            public Dictionary<string, Dictionary<string, int>> CurrentUser;
        }

        [STAThread]
        public static void Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            Settings settings = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(Path.Combine(folder, args.Length > 0 ? args[0] : "host.settings.json")));
            settings.PlatformInfo.Path_Data = Path.Combine(folder, settings.PlatformInfo.Path_Data);

            C_Registry.SetKeyValue(C_Registry.Root + @"Component\True Color", "Version", settings.Version);
            foreach (KeyValuePair<string, string> value in settings.Data)
                C_Registry.SetKeyValue(C_Client.DataKey, value.Key, value.Value);
            foreach (KeyValuePair<string, string> value in settings.SyncData)
                C_Registry.SetKeyValue(C_Client.SyncDataKey, value.Key, value.Value);
            if (settings.CurrentUser != null)
                foreach (KeyValuePair<string, Dictionary<string, int>> key in settings.CurrentUser)
                    foreach (KeyValuePair<string, int> value in key.Value)
                        Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\" + key.Key, value.Key, value.Value);

            Application app = new Application();
            Window window = new Window { Title = "True Color" };
            window.Content = UC_True_Color.PlugIn.Start(settings.ComponentID, settings.PlatformInfo,
                (target, data) => Log.LibLogWriter("Transfer_ToUI " + target + ": " + BitConverter.ToString(data), false));
            app.Run(window);
            // The plug-in's worker threads are foreground threads that nothing ends.
            Environment.Exit(0);
        }
    }
}
