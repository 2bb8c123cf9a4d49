/*
 * Hosts a WPF eye-rest colour panel and keeps it in step with a background service through
 * registry values and byte commands. The constructor loads the language and icon dictionaries,
 * then uses the major part of the registered component version to pick the new page or the legacy
 * page. Registry watchers drive the rest of the control. MonitorIndex_UC_EventWatcher_EventArrived
 * reports the selected display's monitor type and its translated mode names.
 * Reg_NGM_Command_EventWatcher replays an incoming mode command as a radio-button click, then
 * sends a clear, and ReLoad rebuilds data and UI state when registry data changes. Every payload
 * sent here reuses a shared DataCenter byte array: Array.Resize keeps its leading header bytes and
 * the payload is copied in after them.
 */
using CS_CommonAPI;
using MonitorControlLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static MonitorControlLibrary.MonitorUnit;
using GamingMonitor.Helper;
using GamingMonitor;
using System.Management;
using System.Threading;

namespace UC_True_Color
{
    /// <summary>
    /// UC_MainEntry.xaml 的互動邏輯
    /// </summary>
    public partial class UC_MainEntry : UserControl
    {
        /// <summary>
        /// ReLoad rebuilds this array through InitialFunctionStackBtnArray and clicks each entry.
        /// Slots can be null, so any loop over it must check each element.
        /// </summary>
        public UserControl_SyncBTN[] StackButtonArray;
        public int StackButtonArraySize = 20;
        public List<string> SupportGamingOSDList_temp = new List<string>();
        public List<string> SupportGamingOSDList = new List<string>();
        public List<List<string>> SupportStyleList = new List<List<string>>();
        public bool bShowSync = false;
        public List<string> SyncStyleArray = new List<string>();
        public int CurrentMonitorIndex = -1;
        public int CurrentPELRAVELMonitorIndex = -1;
        public List<int> MonitorIndexSync_List = new List<int>();
        private bool bOthersChecked = default;
        private string CurrentMonitorFriendlyName = "";
        /// <summary>
        /// Scratch buffer for the UTF-8 payload of the latest outgoing command. It is reassigned
        /// before every send, including sends queued on the UI thread, so each assignment is copied
        /// into its command array right away.
        /// </summary>
        byte[] JSON_Bytes;

        public List<string> mode_temp = new List<string>();
        bool bExistsTrueColor;
        bool bExistsTrueColorVersion;
        /// <summary>
        /// Set in ReLoad by Check_True_Color_AdobeRGB, and only on notebooks that pass both flags
        /// above. It stays false otherwise, which stops the monitor-index handler from reporting NB
        /// modes.
        /// </summary>
        bool bExistsPanel;

        /// <summary>
        /// Read by model Name in the monitor-index handler; each model's Mode values are cast to
        /// Enum_EyeRestMode_MNT to get their names.
        /// </summary>
        public GamingOSDInfo List_GamingOSDInfo;
        /// <summary>
        /// Only InitData[0] is read here: its CC_Mode list or its DC_Mode list, depending on the
        /// BIOS system family.
        /// </summary>
        public NBInfo List_NBInfo;
        public bool bSupportTrueColor = false;
        /// <summary>
        /// Static, so one value is shared by every instance of this control.
        /// </summary>
        static bool bSelfSetNBStyle = false;
        public bool bNewPage;

        private int RegGamingOSDData = 7;
        private int RegNBData = 14;        //Gaming NB data
        private int RegOthersData = 5;
        private int RegSyncData = 17;

        private string NB_DeviceID = "";

        private SendMonitorCmd sendMonitorCmd;

        /// <summary>
        /// Both of these are assigned in ReLoad from their GetInstance singletons, not in the
        /// constructor.
        /// </summary>
        private MonitorUnit monitorUnit;

        private string TrueColorPath = @"HKEY_CURRENT_USER\Software\LanraTia\PELRAVEL True Color";

        /// <summary>
        /// A registry command is matched to a button by comparing its text with the button's Tag
        /// text, so Tags must be the numeric mode strings the service writes.
        /// </summary>
        public List<RadioButton> ListRadioButton_MNT = new List<RadioButton>();
        public List<RadioButton> ListRadioButton_NB = new List<RadioButton>();
        public List<RadioButton> ListRadioButton_Sync = new List<RadioButton>();

        public bool isBusy = false;
        private bool MainUISet;


        #region win32
        private static bool CreatorGaming;

        /// <summary>
        /// Returns the handle of the first top-level window matching the class and title, or
        /// IntPtr.Zero when none matches.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// SendMessage blocks until the target window's procedure has handled the message.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hwnd, uint wMsg, int wParam, IntPtr lParam);

        //注冊winodow meaasge
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        private static extern uint RegisterWindowMessage(string lpString);

        #endregion

        string OverWolf_CurrentMode = "";
        public List<int> List_OverWolf_CurrentMode = new List<int>();
        bool bSelfApply;

        /// <summary>
        /// Filled in ReLoad by splitting a comma-separated registry value. An empty value yields
        /// one empty entry, which is why ReLoad tests the first element as well as the count.
        /// </summary>
        public List<string> API_DetectedMonitorList = new List<string>();
        /// <summary>
        /// MonitorIndex_UC indexes into this list. Each entry's text decides whether it is treated
        /// as a GamingOSD monitor, a notebook panel or another display.
        /// </summary>
        public List<string> UC_DetectedMonitorList = new List<string>();

        public bool IsDisplaySettingsChanged = false;
        bool isSupport = false;

        /// <summary>
        /// Started only by the new-page constructor path, and only when a version string exists.
        /// </summary>
        Thread initThread;
        /// <summary>
        /// Static, shared across instances.
        /// </summary>
        static DateTime startDateTimeNow;
        static DateTime usbDateTimeNow;

        MonitorDetector monitorDetector;
        DeviceCoordinator devCoordinator;

        public int IconCount = 0;
        bool bCurrentModeChange = true;


        /// <summary>
        /// Builds the controls, swaps in this assembly's language and icon dictionaries, then
        /// chooses a page. The new page loads its data on initThread; the legacy page loads
        /// synchronously and starts its registry watchers here.
        /// </summary>
        public UC_MainEntry()
        {
            InitializeComponent();
            // Each customize slider edits its own column of CurOptionValues.
            Slider_Gamma.OptionIndex = 0;
            Slider_Level.OptionIndex = 1;
            Slider_Brightness.OptionIndex = 2;
            Slider_Contrast.OptionIndex = 3;

            //language
            ResourceDictionary dict = new ResourceDictionary();
            ResourceDictionary dict_Icon = new ResourceDictionary();

            // The matches are collected first and removed afterwards, because removing from
            // MergedDictionaries while a foreach walks it throws InvalidOperationException.
            List<ResourceDictionary> resourceDictionariesToRemove = new List<ResourceDictionary>();

            // Dictionaries from this assembly left by an earlier instance are dropped, so each
            // construction ends with one language dictionary and one icon dictionary from it
            // instead of stacking copies.
            foreach (var resourcedict in Application.Current.Resources.MergedDictionaries)
            {
                if (resourcedict.Source != null && resourcedict.Source.ToString().Contains("pack://application:,,,/UC_True Color;Component/"))
                {
                    resourceDictionariesToRemove.Add(resourcedict);
                }
            }

            for (int i = 0; i < resourceDictionariesToRemove.Count; i++)
            {
                Application.Current.Resources.MergedDictionaries.Remove(resourceDictionariesToRemove[i]);
            }

            try
            {
                // Setting Source loads the file at once. A DisplayLCID with no matching MultiLang
                // file throws, and the catch falls back to the 1033 file.
                dict.Source = new Uri(string.Format(@"pack://application:,,,/UC_True Color;Component/MultiLang/{0}.xaml", DataCenter.PlatformInfo.DisplayLCID.ToString()), System.UriKind.RelativeOrAbsolute);
            }
            catch
            {
                dict.Source = new Uri(@"pack://application:,,,/UC_True Color;Component/MultiLang/1033.xaml", System.UriKind.RelativeOrAbsolute);
            }
            // Later merged dictionaries win key lookups, so entries here override same-named keys
            // in dictionaries added earlier.
            Application.Current.Resources.MergedDictionaries.Add(dict);

            //Icon
            try
            {
                // A platform not listed leaves Source unset, and an empty dictionary is merged.
                // The catch runs only when a listed file fails to load.
                switch (DataCenter.PlatformInfo.UI_Platform)
                {
                    case (Int32)PlatformUI.Gaming:
                        dict_Icon.Source = new Uri(string.Format(@"pack://application:,,,/UC_True Color;Component/Resources/Img/Gaming.xaml"), System.UriKind.RelativeOrAbsolute);
                        break;
                    case (Int32)PlatformUI.CreatorCenter:
                        dict_Icon.Source = new Uri(string.Format(@"pack://application:,,,/UC_True Color;Component/Resources/Img/CreateCenter.xaml"), System.UriKind.RelativeOrAbsolute);
                        break;
                    case (Int32)PlatformUI.EVA_DARK:
                        dict_Icon.Source = new Uri(string.Format(@"pack://application:,,,/UC_True Color;Component/Resources/Img/EVA_Dark.xaml"), System.UriKind.RelativeOrAbsolute);
                        break;
                    case (Int32)PlatformUI.EVA_LIGHT:
                        dict_Icon.Source = new Uri(string.Format(@"pack://application:,,,/UC_True Color;Component/Resources/Img/EVA_Light.xaml"), System.UriKind.RelativeOrAbsolute);
                        break;
                }
            }
            catch
            {
                dict_Icon.Source = new Uri(@"pack://application:,,,/UC_True Color;Component/Resources/Img/Gaming.xaml", System.UriKind.RelativeOrAbsolute);
            }
            Application.Current.Resources.MergedDictionaries.Add(dict_Icon);

            string Reg_True_Color_API_Version = CS_CommonAPI.C_Registry.GetKeyValue(@"Component\True Color", "Version");//eg:3.0.0
            string  [] arrayStr=(Reg_True_Color_API_Version ?? "").Split('.');
            // Only the major part of the version string decides the page: a value such as "3.0.0"
            // gives 3 and selects the new page, while "1.9.2" gives 1 and selects the legacy page.
            // A missing version takes the new page, which then loads no data (see below).
            // Convert.ToInt16 throws on a non-numeric or out-of-range major part.
            int VersionNo=arrayStr[0] == "" ? 2 : Convert.ToInt16(arrayStr[0]);
            if (VersionNo < 2)
            {
                bNewPage = false;
            }
            else
            {
                bNewPage = true;
            }

            if (bNewPage)
            {
                Old_Page.Visibility = Visibility.Collapsed;
                New_Page.Visibility = Visibility.Visible;
                //load reg data
                if (!String.IsNullOrEmpty(Reg_True_Color_API_Version))
                {
                    try
                    {
                        // initRun runs off the UI thread, so any control it touches has to be
                        // reached through the Dispatcher.
                        initThread = new Thread(initRun);
                        initThread.Start();
                    }
                    catch (Exception ex)
                    {
                        Log.LibLogWriter("UI Init Exception = " + ex.Message);
                    }
                }
                // This is logged whether or not the thread started, so it does not mean loading
                // has finished.
                Log.LibLogWriter("UI Init End");

            }
            else
            {
                bSupportTrueColor = true;
                Old_Page.Visibility = Visibility.Visible;
                New_Page.Visibility = Visibility.Collapsed;

                //register data
                DataCenter.Path_RegData = @"Component\" + DataCenter.ComponentName + @"\Data";
                // Each option row gets a fresh zeroed array of four, one slot per slider
                // OptionIndex from 0 to 3, replacing earlier values. OriginalOptionValues must be
                // at least as long as CurOptionValues, or the first assignment throws.
                for (int i = 0; i < DataCenter.CurOptionValues.Length; ++i)
                {
                    DataCenter.OriginalOptionValues[i] = new int[4];
                    DataCenter.CurOptionValues[i] = new int[4];
                }
                LoadEyeRestValues_Old();

                //add reg key watcher
                C_WatcherHandler.StartWatcher(Mode_TrueColor_EventWatcher_EventArrived);

                C_WatcherHandler.StartWatcher(GameMode_EventWatcher_EventArrived);
            }
     

        }

        #region True color

        /// <summary>
        /// Runs on the watcher's thread when a watched value changes. It reads NGM_Command and
        /// MonitorType, then queues a click on the matching radio button in the group for that
        /// type.
        /// </summary>
        private void Reg_NGM_Command_EventWatcher(object sender, EventArrivedEventArgs e)
        {
            string Reg_NGM_Command = CS_CommonAPI.C_Registry.GetKeyValue(DataCenter.Path_RegData, "NGM_Command");

            if (string.IsNullOrEmpty(Reg_NGM_Command))//if GetKey file fail will return null, and event will trigger once 
            {
                return;
            }
            try
            {
                string MonitorType = CS_CommonAPI.C_Registry.GetKeyValue(DataCenter.Path_RegData, "MonitorType");
                int Data = CS_CommonAPI.C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "MonitorIndex_UC");


                // An unknown MonitorType selects no button, but the finally block still sends the
                // clear command.
                switch (MonitorType)
                {
                    case "Others":
                        // A non-numeric command throws FormatException, which the catch below
                        // logs. A number outside the enum cases changes nothing.
                        switch (Convert.ToInt32(Reg_NGM_Command))
                        {
                            case (int)Enum_EyeRestMode_Others.EyeRest:
                                // IsChecked is set before the handler is called, so the handler
                                // sees the new state. A programmatic IsChecked change does not
                                // raise Click, which is why the handler is called directly.
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    Mode_Others_EyeRest.IsChecked = true;
                                    RadioButton_EyeRestMode_Others_Click(Mode_Others_EyeRest, null);
                                }));
                                break;
                            case (int)Enum_EyeRestMode_Others.Game:
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    Mode_Others_Game.IsChecked = true;
                                    RadioButton_EyeRestMode_Others_Click(Mode_Others_Game, null);
                                }));
                                break;
                            case (int)Enum_EyeRestMode_Others.Movie:
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    Mode_Others_Movie.IsChecked = true;
                                    RadioButton_EyeRestMode_Others_Click(Mode_Others_Movie, null);
                                }));
                                break;
                            case (int)Enum_EyeRestMode_Others.Customize:
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    Mode_Others_Customize.IsChecked = true;
                                    RadioButton_EyeRestMode_Others_Click(Mode_Others_Customize, null);
                                }));
                                break;
                            case (int)Enum_EyeRestMode_Others.Default:
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    Mode_Others_Default.IsChecked = true;
                                    RadioButton_EyeRestMode_Others_Click(Mode_Others_Default, null);
                                }));
                                break;
                        }
                        break;
                    case "MNT":
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The comparison is on exact text. For example, the command "3"
                            // matches only a button whose Tag prints as "3", and no match leaves
                            // the selection unchanged.
                            var itemRadioButton = ListRadioButton_MNT.FirstOrDefault(x => x.Tag != null && x.Tag.ToString() == Reg_NGM_Command);
                            if (itemRadioButton != null)
                            {
                                itemRadioButton.IsChecked = true;
                                RadioButton_EyeRestMode_MNT_Click(itemRadioButton, null);
                            }
                        }));
                        break;
                    case "NB":
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            var itemRadioButton = ListRadioButton_NB.FirstOrDefault(x => x.Tag != null && x.Tag.ToString() == Reg_NGM_Command);
                            if (itemRadioButton != null)
                            {
                                itemRadioButton.IsChecked = true;
                                RadioButton_EyeRestMode_NB_Click(itemRadioButton, null);
                            }
                        }));
                        break;
                    case "AllSync":
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The AllSync group is matched in ListRadioButton_Sync but goes
                            // through the MNT-style sync click handler.
                            var itemRadioButton = ListRadioButton_Sync.FirstOrDefault(x => x.Tag != null && x.Tag.ToString() == Reg_NGM_Command);
                            if (itemRadioButton != null)
                            {
                                itemRadioButton.IsChecked = true;
                                RadioButton_EyeRestMode_Sync_MNT_Click(itemRadioButton, null);
                            }
                        }));
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                // This runs after parsing, even when it threw, but not after the early return
                // above. The clicks are only queued by BeginInvoke, so this clear can reach the
                // service before they run.
                JSON_Bytes = Encoding.UTF8.GetBytes("");
                Array.Resize<byte>(ref DataCenter.CMD_Set_Data_ClearNGM_Command, 1 + JSON_Bytes.Length);
                Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Set_Data_ClearNGM_Command, 1, JSON_Bytes.Length);
                C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Set_Data_ClearNGM_Command);
            }
        }

        /// <summary>
        /// Reads the selected monitor index from the registry. On the UI thread it builds a
        /// comma-separated list of mode names for that monitor, sends the monitor type, and then
        /// sends the translated list.
        /// </summary>
        internal void MonitorIndex_UC_EventWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            int Reg_MonitorIndex_UC = CS_CommonAPI.C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "MonitorIndex_UC");
            string str_Mode = String.Empty;
            string str_MonitorType = String.Empty;

            // Negative indexes are ignored with nothing sent.
            if (Reg_MonitorIndex_UC < 0)
            {
                return;
            }
            // While the detected list is still empty, the event is dropped completely.
            if (UC_DetectedMonitorList.Count > 0)//checkdata list to avoid init issue
            {
                try
                {
                    // Index 99 passes this check, and any other index past the end is dropped.
                    // With AllSync unchecked, 99 then fails the count test below unless the list
                    // holds more than 99 entries, so only an empty display-mode list is sent.
                    if (Reg_MonitorIndex_UC != 99 && Reg_MonitorIndex_UC >= UC_DetectedMonitorList.Count)
                    {
                        return;
                    }

                    // str_Mode and str_MonitorType are filled and used inside this queued action.
                    // Exceptions thrown inside it surface on the UI thread, not in the catch
                    // below.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // In sync mode every Sync button's Tag is read as a number and named
                        // through Enum_EyeRestMode_MNT. A number with no enum member is written
                        // out as digits.
                        if (AllSync.IsChecked == true)
                        {
                            str_MonitorType = "MNT_";
                            ListRadioButton_Sync.ForEach(x =>
                            {
                                if (x.Tag != null)
                                {
                                    if (str_Mode == String.Empty)
                                    {
                                        str_Mode = ((Enum_EyeRestMode_MNT)Convert.ToInt16(x.Tag)).ToString();
                                    }
                                    else
                                    {
                                        str_Mode += "," + ((Enum_EyeRestMode_MNT)Convert.ToInt16(x.Tag)).ToString();
                                    }
                                }
                            });
                            JSON_Bytes = Encoding.UTF8.GetBytes("AllSync");
                            Array.Resize<byte>(ref DataCenter.CMD_Set_Data_MonitorType, 1 + JSON_Bytes.Length);
                            Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Set_Data_MonitorType, 1, JSON_Bytes.Length);
                            C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Set_Data_MonitorType);

                        }
                        else
                        {
                            if (UC_DetectedMonitorList.Count > Reg_MonitorIndex_UC)
                            {
                                // Entries containing "PELRAVEL " take their mode list from the
                                // matching GamingOSD model. The model name is the part of the
                                // entry before '#'. If no model matches, the mode list stays
                                // empty, but "MNT" is still reported.
                                if (UC_DetectedMonitorList[Reg_MonitorIndex_UC].Contains("PELRAVEL "))
                                {
                                    UC_MainEntry.C_Model Model = List_GamingOSDInfo.Model.FirstOrDefault(x => x.Name == UC_DetectedMonitorList[Reg_MonitorIndex_UC].Split('#')[0]);

                                    if (Model != null)
                                    {
                                        for (int j = 0; j < Model.Mode.Count; j++)
                                        {
                                            if (str_Mode == String.Empty)
                                            {
                                                str_Mode = ((Enum_EyeRestMode_MNT)Model.Mode[j]).ToString();
                                            }
                                            else
                                            {
                                                str_Mode += "," + ((Enum_EyeRestMode_MNT)Model.Mode[j]).ToString();
                                            }
                                        }
                                    }

                                    str_MonitorType = "MNT_";
                                    JSON_Bytes = Encoding.UTF8.GetBytes("MNT");
                                    Array.Resize<byte>(ref DataCenter.CMD_Set_Data_MonitorType, 1 + JSON_Bytes.Length);
                                    Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Set_Data_MonitorType, 1, JSON_Bytes.Length);
                                    C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Set_Data_MonitorType);

                                }
                                else if (UC_DetectedMonitorList[Reg_MonitorIndex_UC].Contains("NB"))
                                {
                                    // SystemFamily is upper-cased before testing, so a value
                                    // "st10" becomes "ST10" and counts as a game model that uses
                                    // DC_Mode. Any family not starting with G or ST uses CC_Mode.
                                    string Panel = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", "SystemFamily", "").ToString().ToUpper();
                                    System.Boolean isgame = Panel.StartsWith("G", StringComparison.Ordinal) || Panel.StartsWith("ST", StringComparison.Ordinal);

                                    // Without a panel, no modes are listed and no monitor type is
                                    // sent. The empty list is still translated and sent below.
                                    if (bExistsPanel)
                                    {
                                        if (isgame == false)
                                        {
                                            for (int j = 0; j < List_NBInfo.InitData[0].CC_Mode.Count; j++)
                                            {
                                                if (str_Mode == String.Empty)
                                                {
                                                    str_Mode = ((Enum_EyeRestMode_NB)List_NBInfo.InitData[0].CC_Mode[j]).ToString();
                                                }
                                                else
                                                {
                                                    str_Mode += "," + ((Enum_EyeRestMode_NB)List_NBInfo.InitData[0].CC_Mode[j]).ToString();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            for (int j = 0; j < List_NBInfo.InitData[0].DC_Mode.Count; j++)
                                            {
                                                if (str_Mode == String.Empty)
                                                {
                                                    str_Mode = ((Enum_EyeRestMode_NB)List_NBInfo.InitData[0].DC_Mode[j]).ToString();
                                                }
                                                else
                                                {
                                                    str_Mode += "," + ((Enum_EyeRestMode_NB)List_NBInfo.InitData[0].DC_Mode[j]).ToString();
                                                }
                                            }
                                        }

                                        str_MonitorType = "NB_";
                                        JSON_Bytes = Encoding.UTF8.GetBytes("NB");
                                        Array.Resize<byte>(ref DataCenter.CMD_Set_Data_MonitorType, 1 + JSON_Bytes.Length);
                                        Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Set_Data_MonitorType, 1, JSON_Bytes.Length);
                                        C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Set_Data_MonitorType);
                                    }
                                }
                                else
                                {
                                    // This branch uses a fixed mode list and leaves
                                    // str_MonitorType empty, so the lookup keys take the form
                                    // T_TC_Eyerest_Game.
                                    str_Mode = "Eyerest,Game,Movie,Customize,Default";
                                    JSON_Bytes = Encoding.UTF8.GetBytes("Others");
                                    Array.Resize<byte>(ref DataCenter.CMD_Set_Data_MonitorType, 1 + JSON_Bytes.Length);
                                    Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Set_Data_MonitorType, 1, JSON_Bytes.Length);
                                    C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Set_Data_MonitorType);
                                }
                            }

                        }

                        // Every branch reaches this point, including those that left str_Mode
                        // empty.
                        string str = MultiLangChange(str_Mode, str_MonitorType);
                        JSON_Bytes = Encoding.UTF8.GetBytes(str);
                        Array.Resize<byte>(ref DataCenter.CMD_Set_Data_GamingMode_DisplayMode, 1 + JSON_Bytes.Length);
                        Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Set_Data_GamingMode_DisplayMode, 1, JSON_Bytes.Length);
                        C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Set_Data_GamingMode_DisplayMode);




                    }));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Looks up each comma-separated mode under "T_TC_Eyerest_" + type + mode and joins the
        /// texts with commas. For example, ("Game,Movie", "MNT_") looks up T_TC_Eyerest_MNT_Game
        /// and T_TC_Eyerest_MNT_Movie.
        /// </summary>
        private string MultiLangChange(string str_AllMode, string str_MonitorType)
        {
            string str_showModeList = string.Empty;
            try
            {
                string[] ModeList = str_AllMode.Split(',');
                for (int i = 0; i < ModeList.Length; i++)
                {
                    // TryFindResource returns null for a missing key, and ToString on null throws.
                    // The empty catch then returns only the texts joined so far. An empty input
                    // splits into one empty item and looks up the bare prefix plus type.
                    object modeText = this.TryFindResource("T_TC_Eyerest_" + str_MonitorType + ModeList[i]);

                    if (str_showModeList == string.Empty)
                    {
                        str_showModeList = modeText.ToString();
                    }
                    else
                    {
                        str_showModeList += "," + modeText.ToString();
                    }
                }
            }
            catch
            {

            }
            return str_showModeList;
        }

        //When reg data changed, reload data
        public void ReLoad()
        {
            //use for mui
            if (bNewPage)
            {
                // New-page reload. The comma-separated API monitor list is reread first because
                // the no-monitor branch below tests it.
                string str_API_DetectedMonitorList = CS_CommonAPI.C_Registry.GetKeyValue(@"Component\True Color\Data", "List_ControlName_API");
                API_DetectedMonitorList = new List<string>(str_API_DetectedMonitorList.Split(','));

                // If the detected-list value does not exist, an empty DetectedMonitorList payload
                // is sent.
                if (CS_CommonAPI.C_Registry.IsKeyNameExist(@"Component\True Color\Data", "DetectedMonitorList") == false)
                {
                    JSON_Bytes = Encoding.UTF8.GetBytes("");
                    Array.Resize<byte>(ref DataCenter.CMD_Set_Data_DetectedMonitorList, 1 + JSON_Bytes.Length);
                    Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Set_Data_DetectedMonitorList, 1, JSON_Bytes.Length);
                    C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Set_Data_DetectedMonitorList);
                }

                // OSD_Init and the data loads run in this order, before CompareSupportModel and
                // the UC_DetectedMonitorList check below.
                OSD_Init();

                //gamingOSD
                LoadGamingOSDData();

                if (DataCenter.PlatformInfo.PlatformType == Enum_Platform.Notebook)
                {
                    //grid and portrait
                    LoadNBData();

                    // The NB watcher and panel check run only when both flags are set. Otherwise
                    // bExistsPanel keeps its earlier value.
                    if (bExistsTrueColor == true && bExistsTrueColorVersion == true)
                    {
                        //add reg key watcher
                        C_WatcherHandler.StartWatcher(NBTrueColor_EventWatcher_EventArrived);

                        //init load data
                        bExistsPanel = Check_True_Color_AdobeRGB();
                        // bExistsPanel is set before this load runs.
                        LoadNBTrueColorValues();
                    }
                }

                CompareSupportModel();

                // With no detected monitor, support is switched off, empty sync data is stored,
                // and the main UI is told which state to show.
                if (UC_DetectedMonitorList.Count <= 0)
                {
                    bSupportTrueColor = false;
                    SetData_TrueColor_SyncData("");
                    MainUISet = false;

                    // The first entry is checked for emptiness because splitting an empty registry
                    // value leaves one empty string.
                    if (API_DetectedMonitorList.Count > 0 && !string.IsNullOrEmpty(API_DetectedMonitorList[0]))
                    {
                        Action AC = new Action(() =>
                        {
                            Type_WhiteWindow.Visibility = Visibility.Visible;
                            Grid_Warning_PopWindow.Visibility = Visibility.Collapsed;

                            // CMD_Show_TrueColor keeps its first eight bytes, and one status byte
                            // is written at index 8. This branch writes 1 and the branch below
                            // writes 2.
                            byte[] data = new byte[] { 1 };
                            Array.Resize<byte>(ref DataCenter.CMD_Show_TrueColor, 8 + data.Length);
                            Array.Copy(data, 0, DataCenter.CMD_Show_TrueColor, 8, data.Length);
                            DataCenter.Transfer_ToUI.Invoke("MainUI", DataCenter.CMD_Show_TrueColor);
                        });
                        this.Dispatcher.BeginInvoke(AC);
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            byte[] data = new byte[] { 2 };
                            Array.Resize<byte>(ref DataCenter.CMD_Show_TrueColor, 8 + data.Length);
                            Array.Copy(data, 0, DataCenter.CMD_Show_TrueColor, 8, data.Length);
                            DataCenter.Transfer_ToUI.Invoke("MainUI", DataCenter.CMD_Show_TrueColor);
                        }));
                    }
                }
                else
                {
                    // CompareAll runs only when at least one monitor was detected.
                    CompareAll();
                }

                //Send true color visible
                JSON_Bytes = Encoding.UTF8.GetBytes("1");
                Array.Resize<byte>(ref DataCenter.CMD_Send_TrueColorIsVisible, 1 + JSON_Bytes.Length);
                Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Send_TrueColorIsVisible, 1, JSON_Bytes.Length);
                C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Send_TrueColorIsVisible);


                // When a monitor index is stored, the sync buttons are rebuilt and each one is
                // clicked on the UI thread. If DataCenter.MainEntry is null when the action runs,
                // this is skipped.
                if (CS_CommonAPI.C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "MonitorIndex_UC") > -1)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (DataCenter.MainEntry != null)
                        {
                            InitialFunctionStackBtnArray();
                            for (int i = 0; i < StackButtonArray.Length; i++)
                            {
                                if (StackButtonArray[i] != null)
                                {
                                    // The null event args stand in for a user click, so the
                                    // handler must not rely on them.
                                    stack_button_Click(StackButtonArray[i].stack_button, null);
                                }
                            }
                        }
                    }));
                }

                Log.LibLogWriter("UI Reload End");
            }
            //------------------------------------------- old ui version
            else
            {
                // The legacy reload repeats the constructor's setup: support flag, data path,
                // fresh option arrays and value load. It does not start the watchers.
                bSupportTrueColor = true;
                //register data
                DataCenter.Path_RegData = @"Component\" + DataCenter.ComponentName + @"\Data";
                for (int i = 0; i < DataCenter.CurOptionValues.Length; ++i)
                {
                    DataCenter.OriginalOptionValues[i] = new int[4];
                    DataCenter.CurOptionValues[i] = new int[4];
                }
                LoadEyeRestValues_Old();
            }

            // This runs on both pages. The OnCmdFinished handler is removed before it is added, so
            // it stays subscribed once however often ReLoad runs.
            monitorUnit = MonitorUnit.GetInstance();

            sendMonitorCmd = SendMonitorCmd.GetInstance();
            // Removing the handler before adding it keeps exactly one subscription for this
            // instance, however many times ReLoad runs.
            sendMonitorCmd.OnCmdFinished -= SendMonitorCmd_OnCmdFinished;
            sendMonitorCmd.OnCmdFinished += SendMonitorCmd_OnCmdFinished;
            sendMonitorCmd.Start();
        }


    }

    #endregion
}
