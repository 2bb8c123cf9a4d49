// Stand-in for the host application's SDK: its user32 wrappers, plain P/Invoke.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;

namespace CS_CommonAPI
{
    public static class User32dll
    {
        public delegate bool MonitorEnumDelegate(IntPtr hMonitor, IntPtr hdcMonitor, ref Rect lprcMonitor, IntPtr dwData);

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct MonitorInfo
        {
            public uint Size;
            public RECT Monitor;
            public RECT WorkArea;
            public uint Flags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct DISPLAY_DEVICE
        {
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;
            public int StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumDelegate lpfnEnum, IntPtr dwData);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MonitorInfo lpmi);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);
    }

    public static class DisplayUtil
    {
        /// <summary>
        /// Maps each display's device name (\\.\DISPLAY1) to the name of the monitor on it.
        /// </summary>
        public static Dictionary<string, string> Query()
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            User32dll.DISPLAY_DEVICE adapter = new User32dll.DISPLAY_DEVICE();
            adapter.cb = Marshal.SizeOf(adapter);
            for (uint i = 0; User32dll.EnumDisplayDevices(null, i, ref adapter, 0); i++)
            {
                User32dll.DISPLAY_DEVICE monitor = new User32dll.DISPLAY_DEVICE();
                monitor.cb = Marshal.SizeOf(monitor);
                if (User32dll.EnumDisplayDevices(adapter.DeviceName, 0, ref monitor, 0))
                    map[adapter.DeviceName] = monitor.DeviceString;
                adapter.cb = Marshal.SizeOf(adapter);
            }
            return map;
        }
    }
}
