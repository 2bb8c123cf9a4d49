/*
 * Starts and stops WMI registry watchers that call a handler whenever one particular registry
 * value changes. StartWatcher picks the value to watch from the text of the callback method's
 * signature. Each branch looks for a key substring, and the first match builds a
 * RegistryValueChangeEvent query for that value, attaches the callback to EventArrived and starts
 * the watcher. Each watched value has its own static field holding at most one live watcher, and
 * StopWatcher uses the same substring tests to stop, dispose and clear that field. StartWatcher
 * calls StopWatcher first, so starting again with the same handler replaces the watcher rather
 * than adding a second one.
 */
using System;
using System.Management;


namespace UC_True_Color
{
    /// <summary>
    /// Holds only static state, so each registry value has one watcher per process no matter how
    /// many callers start it.
    /// </summary>
    static class C_WatcherHandler
    {
        //=================================
        //  Delegate, Enum, Struct
        //=================================
        /// <summary>
        /// 實際委派事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void Delegate_EventWatcher(object sender, EventArrivedEventArgs e);

        //=================================
        /// <summary>
        /// Winsows Reg Event Watcher
        /// </summary>
        ///
        static ManagementEventWatcher Reg_PromoteMode_Watcher;
        /// <summary>
        /// Each field below belongs to one registry value. It is null when that value is not being
        /// watched and holds a started watcher otherwise.
        /// </summary>
        static ManagementEventWatcher Reg_Mode_TrueColor_Watcher;
        static ManagementEventWatcher Reg_CurrentMode_Watcher;
        static ManagementEventWatcher Reg_CurrentMonitor_Watcher;
        static ManagementEventWatcher Reg_GameMode_Watcher;
        static ManagementEventWatcher Reg_List_ControlName_Watcher;
        static ManagementEventWatcher Reg_DetectedMonitorList_Watcher;
        //NB
        static ManagementEventWatcher Reg_NBTrueColor_Watcher;
        static ManagementEventWatcher Reg_NBTrueColor_HDR_Watcher;

        static ManagementEventWatcher Reg_AuoMode_Watcher;
        static ManagementEventWatcher Reg_ColorTheme_Watcher;
        //20/05/15 因為FM和UC資料更新不即時
        static ManagementEventWatcher Reg_MonitorIndex_UC_Watcher;
        static ManagementEventWatcher Reg_NGM_Command_Watcher;

        /// <summary>
        /// The only watcher whose key path has no Wow6432Node segment.
        /// </summary>
        static ManagementEventWatcher Reg_TC_GameBar_Watcher;

        static ManagementEventWatcher Reg_List_ControlName_UC_Watcher;
        
        /// <summary>
        /// The matching keys for this field, and for the NGM and List_ControlName_UC fields,
        /// include the "Reg_" prefix, so handler names for these three must include it too.
        /// </summary>
        static ManagementEventWatcher Reg_UI_CMD_Watcher;

        /// <summary>
        ///  啟用 Watcher
        /// </summary>
        public static void StartWatcher(Delegate_EventWatcher In_CallbackFun)
        {
            // The string form of a MethodInfo holds the return type, the method name and the
            // parameter types. The branches below only test whether a key substring occurs in it.
            string mMethodName = Convert.ToString(In_CallbackFun.Method);

            // Stops any watcher already held for this key before a new one is stored, so the old
            // watcher is not left running.
            StopWatcher(mMethodName);//先暫停關閉
            try
            {

                // The branches are tried in order and only the first match runs. A handler name
                // that contains two keys is handled only by the earlier one.
                if (mMethodName.IndexOf("Mode_TrueColor_EventWatcher") > -1)
                {
                    // WQL string literals treat a backslash as an escape, so each backslash in the
                    // key path is doubled before it goes into the query.
                    Reg_Mode_TrueColor_Watcher = new ManagementEventWatcher(
                       new WqlEventQuery("SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE' " +
                       "AND KeyPath = '" + @"SOFTWARE\Wow6432Node\PELRAVEL\PELRAVEL Center\SyncData".Replace(@"\", @"\\") + "' AND ValueName = 'Mode_True Color'"));
                    // EventArrived is raised on a background thread, not the caller's thread, so a
                    // handler that touches UI objects must hand the work to their dispatcher.
                    Reg_Mode_TrueColor_Watcher.EventArrived += new EventArrivedEventHandler(In_CallbackFun);
                    // The field is set before Start. If Start throws, the field keeps an unstarted
                    // watcher, which a later StopWatcher stops and disposes.
                    Reg_Mode_TrueColor_Watcher.Start();

                }
                else if (mMethodName.IndexOf("CurrentMode_EventWatcher") > -1)
                {
                    // Watches the CurrentMode value under the same SyncData key as the branch
                    // above.
                    Reg_CurrentMode_Watcher = new ManagementEventWatcher(
                        new WqlEventQuery("SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE' " +
                        "AND KeyPath = '" + @"SOFTWARE\Wow6432Node\PELRAVEL\PELRAVEL Center\SyncData".Replace(@"\", @"\\") + "' AND ValueName = 'CurrentMode'"));
                    Reg_CurrentMode_Watcher.EventArrived += new EventArrivedEventHandler(In_CallbackFun);
                    Reg_CurrentMode_Watcher.Start();

                }
                else if (mMethodName.IndexOf("CurrentMonitor_EventWatcher") > -1)
                {
                    Reg_CurrentMonitor_Watcher = new ManagementEventWatcher(
                        new WqlEventQuery("SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE' " +
                        "AND KeyPath = '" + @"SOFTWARE\Wow6432Node\PELRAVEL\PELRAVEL Center\SyncData".Replace(@"\", @"\\") + "' AND ValueName = 'CurrentMonitor'"));
                    Reg_CurrentMonitor_Watcher.EventArrived += new EventArrivedEventHandler(In_CallbackFun);
                    Reg_CurrentMonitor_Watcher.Start();

                }
                else if (mMethodName.IndexOf("GameMode_EventWatcher") > -1)
                {
                    // The key is "GameMode_EventWatcher", but this branch watches the PromoteMode
                    // value under the component's Data key.
                    Reg_GameMode_Watcher = new ManagementEventWatcher(
                        new WqlEventQuery("SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE' " +
                        "AND KeyPath = '" + @"SOFTWARE\Wow6432Node\PELRAVEL\PELRAVEL Center\Component\True Color\Data".Replace(@"\", @"\\") + "' AND ValueName = 'PromoteMode'"));
                    Reg_GameMode_Watcher.EventArrived += new EventArrivedEventHandler(In_CallbackFun);
                    Reg_GameMode_Watcher.Start();

                }
                else if (mMethodName.IndexOf("List_ControlName_EventWatcher") > -1)
                {
                    // Watches List_ControlName_API. List_ControlName_UC is handled by a separate
                    // key further down.
                    Reg_List_ControlName_Watcher = new ManagementEventWatcher(
                        new WqlEventQuery("SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE' " +
                        "AND KeyPath = '" + @"SOFTWARE\Wow6432Node\PELRAVEL\PELRAVEL Center\Component\True Color\Data".Replace(@"\", @"\\") + "' AND ValueName = 'List_ControlName_API'"));
                    Reg_List_ControlName_Watcher.EventArrived += new EventArrivedEventHandler(In_CallbackFun);
                    Reg_List_ControlName_Watcher.Start();

                }
                else if (mMethodName.IndexOf("DetectedMonitorList_EventWatcher") > -1)
                {
                    // Fires when the DetectedMonitorList value under the component's Data key
                    // changes.
                    Reg_DetectedMonitorList_Watcher = new ManagementEventWatcher(
                        new WqlEventQuery("SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE' " +
                        "AND KeyPath = '" + @"SOFTWARE\Wow6432Node\PELRAVEL\PELRAVEL Center\Component\True Color\Data".Replace(@"\", @"\\") + "' AND ValueName = 'DetectedMonitorList'"));
                    Reg_DetectedMonitorList_Watcher.EventArrived += new EventArrivedEventHandler(In_CallbackFun);
                    Reg_DetectedMonitorList_Watcher.Start();

                }
                else if (mMethodName.IndexOf("NBTrueColor_EventWatcher") > -1)
                {
                  
                    // Gets the identity of the process's user so that user's SID can form the
                    // HKEY_USERS path.
                    System.Security.Principal.WindowsIdentity identityUser = System.Security.Principal.WindowsIdentity.GetCurrent();
                    // RegistryValueChangeEvent does not accept HKEY_CURRENT_USER, so the query
                    // names the user's hive as HKEY_USERS\<SID>. The literal "\\" between SID and
                    // path is already the escaped separator WQL needs.
                    Reg_NBTrueColor_Watcher = new ManagementEventWatcher(
                        new WqlEventQuery(string.Format(@"SELECT * FROM RegistryValueChangeEvent WHERE Hive='HKEY_USERS' AND KeyPath='{0}\\{1}' AND ValueName='{2}'"
                        , identityUser.User.Value
                        , @"Software\LanraTia\PELRAVEL True Color".Replace(@"\", @"\\")
                        , "CurrentColorSpace")));//string.Format
                    
                    // Called when CurrentColorSpace changes in this user's hive.
                    Reg_NBTrueColor_Watcher.EventArrived += new EventArrivedEventHandler(In_CallbackFun);
                    Reg_NBTrueColor_Watcher.Start();

                }
                else if (mMethodName.IndexOf("NBTrueColor_HDR_EventWatcher") > -1)
                {

                    // Built the same way as the branch above, but for the DisableWidgetByHDR
                    // value. The two keys differ, so neither branch takes the other's handler.
                    System.Security.Principal.WindowsIdentity identityUser = System.Security.Principal.WindowsIdentity.GetCurrent();
                    Reg_NBTrueColor_HDR_Watcher = new ManagementEventWatcher(
                        new WqlEventQuery(string.Format(@"SELECT * FROM RegistryValueChangeEvent WHERE Hive='HKEY_USERS' AND KeyPath='{0}\\{1}' AND ValueName='{2}'"
                        , identityUser.User.Value
                        , @"Software\LanraTia\PELRAVEL True Color".Replace(@"\", @"\\")
                        , "DisableWidgetByHDR")));//string.Format

                    Reg_NBTrueColor_HDR_Watcher.EventArrived += new EventArrivedEventHandler(In_CallbackFun);
                    Reg_NBTrueColor_HDR_Watcher.Start();

                }
                else if (mMethodName.IndexOf("AuoMode_EventWatcher") > -1)
                {
                    // The key is spelled "AuoMode", so handler names must use the same spelling to
                    // reach this branch. It watches the AutoMode_UI value.
                    Reg_AuoMode_Watcher = new ManagementEventWatcher(
                        new WqlEventQuery("SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE' " +
                        "AND KeyPath = '" + @"SOFTWARE\Wow6432Node\PELRAVEL\PELRAVEL Center\Component\True Color\Data".Replace(@"\", @"\\") + "' AND ValueName = 'AutoMode_UI'"));
                    Reg_AuoMode_Watcher.EventArrived += new EventArrivedEventHandler(In_CallbackFun);
                    Reg_AuoMode_Watcher.Start();

                }
                else if (mMethodName.IndexOf("ColorTheme_EventWatcher") > -1)
                {
                    // Watches ColorTheme under a different component key, GameData, from the other
                    // Data values.
                    Reg_ColorTheme_Watcher = new ManagementEventWatcher(
                        new WqlEventQuery("SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE' " +
                        "AND KeyPath = '" + @"SOFTWARE\Wow6432Node\PELRAVEL\PELRAVEL Center\Component\Base Module\GameData".Replace(@"\", @"\\") + "' AND ValueName = 'ColorTheme'"));
                    Reg_ColorTheme_Watcher.EventArrived += new EventArrivedEventHandler(In_CallbackFun);
                    Reg_ColorTheme_Watcher.Start();

                }
                else if (mMethodName.IndexOf("TC_GameBar_EventWatcher") > -1)
                {
                    // The path here has no Wow6432Node segment, so it names a different key from
                    // the SyncData path used by the first branches.
                    Reg_TC_GameBar_Watcher = new ManagementEventWatcher(
                        new WqlEventQuery("SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE' " +
                        "AND KeyPath = '" + @"SOFTWARE\PELRAVEL\PELRAVEL Center\SyncData".Replace(@"\", @"\\") + "' AND ValueName = 'TC_GameBar'"));
                    Reg_TC_GameBar_Watcher.EventArrived += new EventArrivedEventHandler(In_CallbackFun);
                    Reg_TC_GameBar_Watcher.Start();

                }
                else if (mMethodName.IndexOf("MonitorIndex_UC_EventWatcher") > -1)//20/05/15 因為FM和UC資料更新不即時
                {
                    // Fires when MonitorIndex_UC changes under the component's Data key.
                    Reg_MonitorIndex_UC_Watcher = new ManagementEventWatcher(
                        new WqlEventQuery("SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE' " +
                        "AND KeyPath = '" + @"SOFTWARE\Wow6432Node\PELRAVEL\PELRAVEL Center\Component\True Color\Data".Replace(@"\", @"\\") + "' AND ValueName = 'MonitorIndex_UC'"));
                    Reg_MonitorIndex_UC_Watcher.EventArrived += new EventArrivedEventHandler(In_CallbackFun);
                    Reg_MonitorIndex_UC_Watcher.Start();

                }
                else if (mMethodName.IndexOf("Reg_NGM_Command_EventWatcher") > -1)
                {
                    // Watches the NGM_Command value.
                    Reg_NGM_Command_Watcher = new ManagementEventWatcher(
                        new WqlEventQuery("SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE' " +
                        "AND KeyPath = '" + @"SOFTWARE\Wow6432Node\PELRAVEL\PELRAVEL Center\Component\True Color\Data".Replace(@"\", @"\\") + "' AND ValueName = 'NGM_Command'"));
                    Reg_NGM_Command_Watcher.EventArrived += new EventArrivedEventHandler(In_CallbackFun);
                    Reg_NGM_Command_Watcher.Start();

                }
                else if (mMethodName.IndexOf("Reg_List_ControlName_UC_Watcher") > -1)
                {
                    // Watches List_ControlName_UC, the UC-side counterpart of the
                    // List_ControlName_API value.
                    Reg_List_ControlName_UC_Watcher = new ManagementEventWatcher(
                        new WqlEventQuery("SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE' " +
                        "AND KeyPath = '" + @"SOFTWARE\Wow6432Node\PELRAVEL\PELRAVEL Center\Component\True Color\Data".Replace(@"\", @"\\") + "' AND ValueName = 'List_ControlName_UC'"));
                    Reg_List_ControlName_UC_Watcher.EventArrived += new EventArrivedEventHandler(In_CallbackFun);
                    Reg_List_ControlName_UC_Watcher.Start();

                }
                else if (mMethodName.IndexOf("Reg_UI_CMD_Watcher") > -1)
                {
                    // Watches To_UI_CMD. A handler whose name matches none of the keys gets no
                    // watcher and raises no error.
                    Reg_UI_CMD_Watcher = new ManagementEventWatcher(
                        new WqlEventQuery("SELECT * FROM RegistryValueChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE' " +
                        "AND KeyPath = '" + @"SOFTWARE\Wow6432Node\PELRAVEL\PELRAVEL Center\Component\True Color\Data".Replace(@"\", @"\\") + "' AND ValueName = 'To_UI_CMD'"));
                    Reg_UI_CMD_Watcher.EventArrived += new EventArrivedEventHandler(In_CallbackFun);
                    Reg_UI_CMD_Watcher.Start();

                }

            }
            catch (System.Exception excep)
            {


                // A failure is only written to the console, so the caller cannot tell whether the
                // watcher started.
                Console.WriteLine("StartWatcher Exception MethodName = " + mMethodName + " Message = " + excep.Message);
            }
        }
        /// <summary>
        /// 暫停 Watcher
        /// </summary>
        public static void StopWatcher(string MethodName)
        {
            // Uses the same substring tests as StartWatcher, so a method name given here stops the
            // same field that StartWatcher would have filled.
            try
            {
                // The null check lets the chain fall through to later branches when the matching
                // field is empty. A name containing two keys can then stop the later field
                // instead.
                if (MethodName.IndexOf("Mode_TrueColor_EventWatcher") > -1 && Reg_Mode_TrueColor_Watcher != null)
                {
                    // Stop, then Dispose, then null, so the next StartWatcher for this key begins
                    // from an empty field.
                    Reg_Mode_TrueColor_Watcher.Stop(); Reg_Mode_TrueColor_Watcher.Dispose(); Reg_Mode_TrueColor_Watcher = null;
                }
                else if (MethodName.IndexOf("CurrentMode_EventWatcher") > -1 && Reg_CurrentMode_Watcher != null)
                {
                    Reg_CurrentMode_Watcher.Stop(); Reg_CurrentMode_Watcher.Dispose(); Reg_CurrentMode_Watcher = null;
                }
                else if (MethodName.IndexOf("CurrentMonitor_EventWatcher") > -1 && Reg_CurrentMonitor_Watcher != null)
                {
                    Reg_CurrentMonitor_Watcher.Stop(); Reg_CurrentMonitor_Watcher.Dispose(); Reg_CurrentMonitor_Watcher = null;
                }
                else if (MethodName.IndexOf("GameMode_EventWatcher") > -1 && Reg_GameMode_Watcher != null)
                {
                    Reg_GameMode_Watcher.Stop(); Reg_GameMode_Watcher.Dispose(); Reg_GameMode_Watcher = null;
                }
                else if (MethodName.IndexOf("List_ControlName_EventWatcher") > -1 && Reg_List_ControlName_Watcher != null)
                {
                    Reg_List_ControlName_Watcher.Stop(); Reg_List_ControlName_Watcher.Dispose(); Reg_List_ControlName_Watcher = null;
                }
                else if (MethodName.IndexOf("DetectedMonitorList_EventWatcher") > -1 && Reg_DetectedMonitorList_Watcher != null)
                {
                    Reg_DetectedMonitorList_Watcher.Stop(); Reg_DetectedMonitorList_Watcher.Dispose(); Reg_DetectedMonitorList_Watcher = null;
                }
                else if (MethodName.IndexOf("NBTrueColor_EventWatcher") > -1 && Reg_NBTrueColor_Watcher != null)
                {
                    // Stops the watcher on the current user's CurrentColorSpace value.
                    Reg_NBTrueColor_Watcher.Stop(); Reg_NBTrueColor_Watcher.Dispose();Reg_NBTrueColor_Watcher = null;
                }
                else if (MethodName.IndexOf("NBTrueColor_HDR_EventWatcher") > -1 && Reg_NBTrueColor_HDR_Watcher != null)
                {
                    // Stops the watcher on the HDR value in the same user hive.
                    Reg_NBTrueColor_HDR_Watcher.Stop(); Reg_NBTrueColor_HDR_Watcher.Dispose(); Reg_NBTrueColor_HDR_Watcher = null;
                }

                else if (MethodName.IndexOf("AuoMode_EventWatcher") > -1 && Reg_AuoMode_Watcher != null)
                {
                    // Uses the same "AuoMode" spelling as StartWatcher, so the same handler name
                    // reaches this branch.
                    Reg_AuoMode_Watcher.Stop(); Reg_AuoMode_Watcher.Dispose(); Reg_AuoMode_Watcher = null;
                }
                else if (MethodName.IndexOf("ColorTheme_EventWatcher") > -1 && Reg_ColorTheme_Watcher != null)
                {
                    Reg_ColorTheme_Watcher.Stop(); Reg_ColorTheme_Watcher.Dispose(); Reg_ColorTheme_Watcher = null;
                }
                else if (MethodName.IndexOf("TC_GameBar_EventWatcher") > -1 && Reg_TC_GameBar_Watcher != null)
                {
                    // Stops the SyncData watcher that has no Wow6432Node segment in its path.
                    Reg_TC_GameBar_Watcher.Stop(); Reg_TC_GameBar_Watcher.Dispose(); Reg_TC_GameBar_Watcher = null;
                }
                else if (MethodName.IndexOf("MonitorIndex_UC_EventWatcher") > -1 && Reg_MonitorIndex_UC_Watcher != null)//20/05/15 因為FM和UC資料更新不即時
                {
                    Reg_MonitorIndex_UC_Watcher.Stop(); Reg_MonitorIndex_UC_Watcher.Dispose(); Reg_MonitorIndex_UC_Watcher = null;
                }
                else if (MethodName.IndexOf("Reg_NGM_Command_EventWatcher") > -1 && Reg_NGM_Command_Watcher != null)
                {
                    Reg_NGM_Command_Watcher.Stop(); Reg_NGM_Command_Watcher.Dispose(); Reg_NGM_Command_Watcher = null;
                }
                else if (MethodName.IndexOf("Reg_List_ControlName_UC_Watcher") > -1 && Reg_List_ControlName_UC_Watcher != null)
                {
                    // Matches the key that includes the "Reg_" prefix, as in StartWatcher.
                    Reg_List_ControlName_UC_Watcher.Stop(); Reg_List_ControlName_UC_Watcher.Dispose(); Reg_List_ControlName_UC_Watcher = null;
                }
                else if (MethodName.IndexOf("Reg_UI_CMD_Watcher") > -1 && Reg_UI_CMD_Watcher != null)
                {
                    Reg_UI_CMD_Watcher.Stop(); Reg_UI_CMD_Watcher.Dispose(); Reg_UI_CMD_Watcher = null;
                }

            }
            catch (Exception ex)
            {

                // Errors are only logged. The field may then still hold the watcher, and the next
                // StartWatcher for this key tries to stop it again before replacing it.
                Console.WriteLine("StopWatcher Exception MethodName = " + MethodName + " Message = " + ex.Message);
            }
        }


    }


}
