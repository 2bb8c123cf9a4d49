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

        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumDelegate lpfnEnum, IntPtr dwData);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MonitorInfo lpmi);

        [StructLayout(LayoutKind.Sequential)]
        public struct LUID
        {
            public uint LowPart;
            public int HighPart;
        }

        /// <summary>
        /// DISPLAYCONFIG_PATH_INFO: the source (a GDI display) and the target (its monitor).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DisplayConfigPathInfo
        {
            public LUID SourceAdapterId;
            public uint SourceId;
            public uint SourceModeInfoIdx;
            public uint SourceStatusFlags;
            public LUID TargetAdapterId;
            public uint TargetId;
            public uint TargetModeInfoIdx;
            public uint OutputTechnology;
            public uint Rotation;
            public uint Scaling;
            public uint RefreshRateNumerator;
            public uint RefreshRateDenominator;
            public uint ScanLineOrdering;
            public int TargetAvailable;
            public uint TargetStatusFlags;
            public uint Flags;
        }

        /// <summary>
        /// DISPLAYCONFIG_MODE_INFO, 64 bytes; its mode union is not read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DisplayConfigModeInfo
        {
            public uint InfoType;
            public uint Id;
            public LUID AdapterId;
            public ulong Mode0, Mode1, Mode2, Mode3, Mode4, Mode5;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DisplayConfigDeviceInfoHeader
        {
            public uint Type;
            public uint Size;
            public LUID AdapterId;
            public uint Id;
        }

        /// <summary>
        /// DISPLAYCONFIG_SOURCE_DEVICE_NAME: the GDI name (\\.\DISPLAY1) of a path's source.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DisplayConfigSourceDeviceName
        {
            public DisplayConfigDeviceInfoHeader Header;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string ViewGdiDeviceName;
        }

        /// <summary>
        /// DISPLAYCONFIG_TARGET_DEVICE_NAME: the monitor's friendly name from its EDID.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DisplayConfigTargetDeviceName
        {
            public DisplayConfigDeviceInfoHeader Header;
            public uint Flags;
            public uint OutputTechnology;
            public ushort EdidManufactureId;
            public ushort EdidProductCodeId;
            public uint ConnectorInstance;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string MonitorFriendlyDeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string MonitorDevicePath;
        }

        public const uint QDC_ONLY_ACTIVE_PATHS = 2;
        public const uint DISPLAYCONFIG_DEVICE_INFO_GET_SOURCE_NAME = 1;
        public const uint DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_NAME = 2;

        [DllImport("user32.dll")]
        public static extern int GetDisplayConfigBufferSizes(uint flags, out uint numPathArrayElements, out uint numModeInfoArrayElements);

        [DllImport("user32.dll")]
        public static extern int QueryDisplayConfig(uint flags, ref uint numPathArrayElements, [Out] DisplayConfigPathInfo[] pathArray, ref uint numModeInfoArrayElements, [Out] DisplayConfigModeInfo[] modeInfoArray, IntPtr currentTopologyId);

        [DllImport("user32.dll")]
        public static extern int DisplayConfigGetDeviceInfo(ref DisplayConfigSourceDeviceName requestPacket);

        [DllImport("user32.dll")]
        public static extern int DisplayConfigGetDeviceInfo(ref DisplayConfigTargetDeviceName requestPacket);
    }

    public static class DisplayUtil
    {
        /// <summary>
        /// Maps each display's device name (\\.\DISPLAY1) to the name of the monitor on it, as
        /// Windows shows it: the friendly name from the monitor's EDID.
        /// </summary>
        public static Dictionary<string, string> Query()
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            if (User32dll.GetDisplayConfigBufferSizes(User32dll.QDC_ONLY_ACTIVE_PATHS, out uint pathCount, out uint modeCount) != 0)
                return map;
            User32dll.DisplayConfigPathInfo[] paths = new User32dll.DisplayConfigPathInfo[pathCount];
            User32dll.DisplayConfigModeInfo[] modes = new User32dll.DisplayConfigModeInfo[modeCount];
            if (User32dll.QueryDisplayConfig(User32dll.QDC_ONLY_ACTIVE_PATHS, ref pathCount, paths, ref modeCount, modes, IntPtr.Zero) != 0)
                return map;
            for (int i = 0; i < pathCount; i++)
            {
                User32dll.DisplayConfigSourceDeviceName source = new User32dll.DisplayConfigSourceDeviceName();
                source.Header.Type = User32dll.DISPLAYCONFIG_DEVICE_INFO_GET_SOURCE_NAME;
                source.Header.Size = (uint)Marshal.SizeOf(source);
                source.Header.AdapterId = paths[i].SourceAdapterId;
                source.Header.Id = paths[i].SourceId;
                User32dll.DisplayConfigTargetDeviceName target = new User32dll.DisplayConfigTargetDeviceName();
                target.Header.Type = User32dll.DISPLAYCONFIG_DEVICE_INFO_GET_TARGET_NAME;
                target.Header.Size = (uint)Marshal.SizeOf(target);
                target.Header.AdapterId = paths[i].TargetAdapterId;
                target.Header.Id = paths[i].TargetId;
                if (User32dll.DisplayConfigGetDeviceInfo(ref source) == 0 && User32dll.DisplayConfigGetDeviceInfo(ref target) == 0)
                    map[source.ViewGdiDeviceName] = target.MonitorFriendlyDeviceName;
            }
            return map;
        }
    }
}
