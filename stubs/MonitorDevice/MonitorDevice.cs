// Stand-in for the attached monitors and their control channel, which can't be had here.
// It implements IMonitor over a JSON file that lists the attached monitors; the environment
// variable TRUECOLOR_MONITORS names that file. No variable or no file: no monitor hub.
// File: [ { "Model": 1, "BarCode": "...", "DCBarCode": "...", "UARTVersion": 17 }, ... ]
// Each monitor keeps the last value written per command, and one game-mode register, which
// GetGameMode reads: a GetSRGB or GetScarleMode write sets it to the value, a GetTrueColor write
// to the value plus 4.
using MonitorControlLibrary.Interface;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MonitorControlLibrary
{
    internal class MonitorDevice : IMonitor
    {
        internal const string FileVariable = "TRUECOLOR_MONITORS";

        internal class Entry
        {
            public int Model;
            public string BarCode = "";
            public string DCBarCode = "";
            public int UARTVersion;
        }

        private readonly string path;
        private List<Entry> monitors = new List<Entry>();
        private readonly Dictionary<string, int> values = new Dictionary<string, int>();
        private int selected;

        public event EventHandler OnInitialDone;
        public event EventHandler OnGetModelFail;

        private MonitorDevice(string path)
        {
            this.path = path;
        }

        internal static MonitorDevice Open()
        {
            string path = Environment.GetEnvironmentVariable(FileVariable);
            return string.IsNullOrEmpty(path) || !File.Exists(path) ? null : new MonitorDevice(path);
        }

        public bool Initialize()
        {
            monitors = JsonConvert.DeserializeObject<List<Entry>>(File.ReadAllText(path)) ?? new List<Entry>();
            if (monitors.Count > 0)
                OnInitialDone?.Invoke(this, EventArgs.Empty);
            else
                OnGetModelFail?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public bool Release()
        {
            return true;
        }

        public bool SendMonitorCommand(CommandType cmd, int value, int index)
        {
            if (index < 0 || index >= monitors.Count)
                return false;
            values[cmd + "#" + index] = value;
            if (cmd == CommandType.GetSRGB || cmd == CommandType.GetScarleMode || cmd == CommandType.GetTrueColor)
                values[CommandType.GetGameMode + "#" + index] = cmd == CommandType.GetTrueColor ? value + 4 : value;
            return true;
        }

        public bool GetMonitorCommand(CommandType cmd, int index, out int value)
        {
            if (index < 0 || index >= monitors.Count)
            {
                value = -1;
                return false;
            }
            values.TryGetValue(cmd + "#" + index, out value);
            return true;
        }

        public int GetMonitors()
        {
            return monitors.Count;
        }

        public bool InitMonitor(int number)
        {
            if (number < 0 || number >= monitors.Count)
                return false;
            selected = number;
            return true;
        }

        public string GetBarCode()
        {
            return selected < monitors.Count ? monitors[selected].BarCode : string.Empty;
        }

        public string GetDCBarCode()
        {
            return selected < monitors.Count ? monitors[selected].DCBarCode : string.Empty;
        }

        public List<int> GetMonitorModelList()
        {
            return monitors.Select(m => m.Model).ToList();
        }

        public int GetUARTVersion(int index)
        {
            return index >= 0 && index < monitors.Count ? monitors[index].UARTVersion : -1;
        }
    }
}
