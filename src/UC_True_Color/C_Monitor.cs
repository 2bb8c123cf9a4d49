/*
 * Builds a snapshot of the attached monitors and the GDI device contexts used to draw on them.
 * QueryDisplays lists the monitors with EnumDisplayMonitors and reads each one's bounds with
 * GetMonitorInfo. For each monitor it then gets a vendor tag and a display name from the two
 * private helpers, and the name depends on the tag. Under a lock it rebuilds one screen DC and one
 * compatible memory DC per monitor, along with the list of names. The static lists share one
 * index: entry i of List_Monitor, List_DesktopDC, List_m_hMemDC and List_ControlName all describe
 * the same monitor, and each call rebuilds all of them.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using System.Windows;

using CS_CommonAPI;

namespace UC_True_Color
{
    /// <summary>
    /// Holds only static state, so there is one monitor snapshot per process and every caller
    /// shares it.
    /// </summary>
    static class C_Monitor
    {
        /// <summary>
        /// With no CharSet given, DllImport defaults to Ansi and binds the ANSI entry point, which
        /// matches the Ansi layout of DISPLAY_DEVICE below. Passing a device name and index 0
        /// returns the first device attached to that adapter or monitor.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);

        //-------------------------
        //  public: Enum, Struct
        //-------------------------
        #region // Enum, Struct

        [Flags()]
        public enum DisplayDeviceStateFlags : int
        {
            /// <summary>Device is part of the desktop.</summary>
            AttachedToDesktop = 0x1,
            MultiDriver = 0x2,
            /// <summary>Device is the primary desktop device.</summary>
            PrimaryDevice = 0x4,
            /// <summary>Represent a pseudo device used to mirror application drawing for remoting or other purposes.</summary>
            MirroringDriver = 0x8,
            /// <summary>The device is VGA compatible.</summary>
            VGACompatible = 0x10,
            /// <summary>The device is removable; it cannot be the primary display.</summary>
            Removable = 0x20,
            /// <summary>The device has more display modes than its output devices support.</summary>
            ModesPruned = 0x8000000,
            Remote = 0x4000000,
            Disconnect = 0x2000000
        }

        /// <summary>
        /// Under the Ansi charset each ByValTStr field is a fixed array of one-byte characters, so
        /// Marshal.SizeOf gives 4 + 32 + 128 + 4 + 128 + 128 = 424 bytes. That value goes into cb
        /// before the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct DISPLAY_DEVICE
        {
            /// <summary>
            /// cb must hold the size of the whole structure before EnumDisplayDevices is called, or
            /// the call does not fill it.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;
            [MarshalAs(UnmanagedType.U4)]
            public DisplayDeviceStateFlags StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;
        }


        /// <summary>
        /// One entry per monitor, filled by the enumeration callback in QueryDisplays.
        /// </summary>
        public class DisplayInfo
        {
            /// <summary>
            /// Holds the text form of MonitorInfo.Flags, not a parsed value.
            /// </summary>
            public String Availability { get; set; }

            public int ScreenHeight { get; set; }

            public int ScreenWidth { get; set; }

            /// <summary>
            /// Uses the same origin and size as MonitorLeft, MonitorTop, ScreenWidth and
            /// ScreenHeight, in virtual-screen coordinates. A monitor to the left of the primary
            /// one therefore has a negative X.
            /// </summary>
            public Rect MonitorArea { get; set; }

            public int MonitorTop { get; set; }

            public int MonitorLeft { get; set; }

            /// <summary>
            /// The GDI device name from GetMonitorInfo. It is the key for CreateDC, the DisplayUtil
            /// map and the platform monitor lookup.
            /// </summary>
            public String DeviceName { get; set; }

            public String FriendlyName { get; set; }

            /// <summary>
            /// 2022/8 For Creator/GF66
            /// </summary>
            public String VendorsName { get; set; }



        }

        #endregion // Enum, Struct

        #region // Qurey Display Info. Function [ QueryDisplays ]

        /// <summary>
        /// Rebuilt on every QueryDisplays call, in the order EnumDisplayMonitors reports the
        /// monitors.
        /// </summary>
        internal static List<DisplayInfo> List_Monitor = new List<DisplayInfo>();

        /// <summary>
        /// Screen DCs from CreateDC, one per List_Monitor entry and in the same order. They are
        /// deleted and recreated on each query.
        /// </summary>
        internal static List<IntPtr> List_DesktopDC = new List<IntPtr>();
        /// <summary>
        /// Memory DCs, each created compatible with the screen DC at the same index.
        /// </summary>
        internal static List<IntPtr> List_m_hMemDC = new List<IntPtr>();

        /// <summary>
        /// Filled outside this class. Each entry is compared, ignoring case, with the second
        /// backslash-separated segment of a monitor's DeviceID to mark it as "NB".
        /// </summary>
        public static List<string> List_NBHWID = new List<string>();
        /// <summary>
        /// Holds the FriendlyName of each monitor, at the same index as List_DesktopDC.
        /// </summary>
        public static List<string> List_ControlName = new List<string>();


        public static unsafe void QueryDisplays()
        {
            List_Monitor.Clear();

            // A null DC and a null clip rectangle make EnumDisplayMonitors visit every monitor on
            // the desktop.
            IntPtr pClip = IntPtr.Zero;
            IntPtr pCmb = IntPtr.Zero;

            //EnumMonitor.
            User32dll.MonitorEnumDelegate moniterproc = (IntPtr hMonitor, IntPtr hdcMonitor, ref Rect lprcMonitor, IntPtr dwData) =>
            {
                User32dll.MonitorInfo monitorInfo = new User32dll.MonitorInfo();
                // GetMonitorInfo reads Size to know which structure it was given, so it must be
                // set before the call.
                monitorInfo.Size = (UInt32)Marshal.SizeOf(monitorInfo);
                monitorInfo.DeviceName = null;

                //取得螢幕寛度
                bool success = User32dll.GetMonitorInfo(hMonitor, ref monitorInfo);
                // A monitor whose info cannot be read is left out, so List_Monitor can be shorter
                // than the number of monitors.
                if (success == true)
                {
                    C_Monitor.DisplayInfo DisplayInfo = new C_Monitor.DisplayInfo();
                    // Right and Left are edges, so the difference is the width. For example, Left
                    // -1920 and Right 0 give 1920.
                    DisplayInfo.ScreenWidth = monitorInfo.Monitor.Right - monitorInfo.Monitor.Left;
                    DisplayInfo.ScreenHeight = monitorInfo.Monitor.Bottom - monitorInfo.Monitor.Top;

                    DisplayInfo.MonitorArea = new Rect(monitorInfo.Monitor.Left
                                                     , monitorInfo.Monitor.Top
                                                     , DisplayInfo.ScreenWidth
                                                     , DisplayInfo.ScreenHeight);


                    DisplayInfo.MonitorTop = monitorInfo.Monitor.Top;
                    DisplayInfo.MonitorLeft = monitorInfo.Monitor.Left;

                    DisplayInfo.Availability = monitorInfo.Flags.ToString();
                    DisplayInfo.DeviceName = monitorInfo.DeviceName;
                    // The vendor tag is found first because QueryDisplaysFriendlyName formats the
                    // name differently depending on it.
                    DisplayInfo.VendorsName = QueryDisplaysVendorName(monitorInfo.DeviceName);
                    DisplayInfo.FriendlyName = QueryDisplaysFriendlyName(monitorInfo.DeviceName, DisplayInfo.VendorsName);

                    /*
                     For Multi Monitor Support
                     */
                    List_Monitor.Add(DisplayInfo);



                }
                // Returning true makes EnumDisplayMonitors go on to the next monitor, even after a
                // failed GetMonitorInfo.
                return true;
            };

            // The callback runs synchronously during this call, so List_Monitor is complete once
            // it returns.
            User32dll.EnumDisplayMonitors(pClip, pCmb, moniterproc, IntPtr.Zero);

            /*
             Query Monitor HDC
             *///--------------------

            lock (List_DesktopDC)
            {
                // The previous handles are released before the lists are cleared, since clearing
                // them would lose the only reference.
                foreach (var varDesktopDC in List_DesktopDC) Gdi32dll.DeleteDC(varDesktopDC);
                List_DesktopDC.Clear();

                List_ControlName.Clear();

                foreach (var varMonitor in List_Monitor)
                {
                    // This runs for each monitor in List_Monitor order, which keeps the DC and
                    // name lists on the same index as the monitor list.
                    List_DesktopDC.Add(Gdi32dll.CreateDC(varMonitor.DeviceName, null, null, IntPtr.Zero));
                    List_ControlName.Add(varMonitor.FriendlyName);
                }

                foreach (var varMemDC in List_m_hMemDC) Gdi32dll.DeleteDC(varMemDC);
                List_m_hMemDC.Clear();
                // Runs after all screen DCs exist, so each memory DC gets its matching screen DC
                // at the same index.
                for (int Index = 0; Index < List_DesktopDC.Count; Index++)
                {
                    List_m_hMemDC.Add(Gdi32dll.CreateCompatibleDC(List_DesktopDC[Index]));
                }
            }



            string mStr_ControlName = "";
            for (int Index = 0; Index < List_DesktopDC.Count; Index++)
            {
                // Joins the names with commas. For example, "A" then "B" gives "A,B".
                if (mStr_ControlName == "")
                {
                    mStr_ControlName = List_ControlName[Index];
                }
                else
                {
                    mStr_ControlName = mStr_ControlName + "," + List_ControlName[Index];
                }

            }




        }


        /// <summary>
        /// Returns the name from DisplayUtil.Query for this device. Vendor monitors get a "PELRAVEL
        /// " prefix and may get a model suffix. For other monitors, the result becomes "NB" when
        /// the hardware ID matches List_NBHWID.
        /// </summary>
        private static string QueryDisplaysFriendlyName(string DeviceName, string VendorsName)
        {

            string friendlyName = "";
            // Looked up by GDI device name. If the map is null, the name stays "".
            Dictionary<string, string> Map_Monitors = DisplayUtil.Query();
            if (Map_Monitors != null)
            {
                // When the device is not in the map, the name stays empty.
                if (!Map_Monitors.TryGetValue(DeviceName, out friendlyName)) friendlyName = "";
            }
            if (VendorsName == "PELRAVEL")
            {
                // Adds the prefix only if the name lacks it. An empty name becomes the prefix
                // followed by a space.
                if (!friendlyName.Contains("PELRAVEL"))
                {
                    friendlyName = "PELRAVEL " + friendlyName;
                }
                // Both suffix checks are plain substring tests and run one after the other, so a
                // name containing both markers gets both suffixes.
                if (friendlyName.Contains("PS"))
                {
                    friendlyName = friendlyName + "_Creator";
                }
                if (friendlyName.Contains("MS321UP"))
                {
                    friendlyName = friendlyName + "_Summit";
                }

            }
            else
            {
                /*
                   NB判斷原由
                   HPD是固定UI名稱 PELRAVEL SOFTWARE DEVELOPMENT 但有時候接到HPD，OS的DeviceName也是顯示其他品牌，
                   所以另外為 'NB', 後續使用NB負責可以知道他是NB
                */
                DISPLAY_DEVICE d = new DISPLAY_DEVICE();
                // The size must be set before the call. The struct comment gives the 424-byte
                // total.
                d.cb = Marshal.SizeOf(d);
                EnumDisplayDevices(DeviceName, 0, ref d, 0);
                // For a DeviceID of the form A\B\C, strs[1] is B, the segment compared with
                // List_NBHWID.
                string[] strs = d.DeviceID.Split('\\');
                for (int mIndex = 0; mIndex < List_NBHWID.Count; mIndex++)
                {
                    // Lowering both sides makes the match ignore case. The first hit replaces the
                    // whole name with "NB" and ends the search.
                    if (List_NBHWID[mIndex].ToLower() == strs[1].ToLower())
                    {
                        friendlyName = "NB";
                        break;
                    }
                }
            }

            return friendlyName;
        }

        /// <summary>
        /// Returns "PELRAVEL" when the platform's monitor list gives this display a DeviceID that
        /// contains it. Otherwise, including when no match is found or the lookup throws, it
        /// returns null.
        /// </summary>
        private static string QueryDisplaysVendorName(string DeviceName)
        {
            // Stays null unless the vendor tag is found, and the callers compare against the tag
            // text itself.
            string VendorName = null;

            string DeviceID = String.Empty;
            try
            {
                // An exception here is swallowed. DeviceID then keeps whatever was set before,
                // usually empty, which leads to a null result.
                foreach (var varItem in DataCenter.PlatformInfo.MonitorInfo)
                {
                    // The display ID must equal the GDI device name exactly, including case. Only
                    // the first match is used.
                    if (varItem.DisplayID.Equals(DeviceName))
                    {
                        DeviceID = varItem.DeviceID;
                        break;
                    }
                }
            }
            catch { }

            // Matches the tag anywhere in the DeviceID, not only as a prefix.
            if (DeviceID.Contains("PELRAVEL"))
            {
                VendorName = "PELRAVEL";
            }

            return VendorName;
        }
        #endregion
    }

}
