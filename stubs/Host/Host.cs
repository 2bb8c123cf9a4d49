// Stand-in for the host application, which can't be had here. It does the host's part and no
// more: it reads host.settings.json, writes the values that the host keeps for the plug-in into
// the registry, starts the plug-in, shows its panel and logs what arrives through Transfer_ToUI.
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
        }

        [STAThread]
        public static void Main()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            Settings settings = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(Path.Combine(folder, "host.settings.json")));
            settings.PlatformInfo.Path_Data = Path.Combine(folder, settings.PlatformInfo.Path_Data);

            C_Registry.SetKeyValue(C_Registry.Root + @"Component\True Color", "Version", settings.Version);
            foreach (KeyValuePair<string, string> value in settings.Data)
                C_Registry.SetKeyValue(C_Client.DataKey, value.Key, value.Value);

            Application app = new Application();
            Window window = new Window { Title = "True Color" };
            window.Content = UC_True_Color.PlugIn.Start(settings.ComponentID, settings.PlatformInfo,
                (target, data) => Log.LibLogWriter("Transfer_ToUI " + target + ": " + BitConverter.ToString(data), false));
            app.Run(window);
        }
    }
}
