using CS_CommonAPI;
using GamingMonitor.Helper;
using System;
using System.Collections.Generic;
using System.Management;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace UC_True_Color
{
    public partial class UC_MainEntry : UserControl
    {
        #region Monitor command
        /// <summary>
        /// Applies a mode to vendor monitor #index. family: 1 for _Creator (read back as SRGB), 2
        /// for _Summit (Scarlet), 3 for all other vendor monitors (Scarlet Updater), each sent
        /// through the SendMonitorCmd type whose table GetScarleMode(family) reads back: 1, 2 and
        /// 0 (Normal). isBusy stays set until the command has finished.
        /// </summary>
        private void SetMonitorModeByIndex(int index, int mode, int family)
        {
            isBusy = true;
            sendMonitorCmd.MonitorIndex = index;
            sendMonitorCmd.Mode = mode;
            sendMonitorCmd.MonitorTypeCmd = (short)(family % 3);
            sendMonitorCmd.DeviceChanged();
        }

        private void SendMonitorCmd_OnCmdFinished(bool isCmdFinished)
        {
            isBusy = false;
        }

        /// <summary>
        /// Starts the monitor-control stack once: the coordinator subscribes to the library before
        /// the detector's first scan initialises it. ReLoad calls this again.
        /// </summary>
        private void OSD_Init()
        {
            if (devCoordinator != null)
                return;
            startDateTimeNow = DateTime.Now;
            devCoordinator = DeviceCoordinator.GetInstance();
            devCoordinator.Init();
            monitorDetector = MonitorDetector.GetInstance();
            monitorDetector.ChangeStatus(true);
            monitorDetector.Start();
        }
        #endregion

        #region Send to platform
        /// <summary>
        /// Byte 0 keeps the command code and the UTF-8 text follows from byte 1.
        /// </summary>
        private static void SendCommand(ref byte[] command, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            Array.Resize(ref command, 1 + data.Length);
            Array.Copy(data, 0, command, 1, data.Length);
            C_Client.SendData(DataCenter.ComponentID, command);
        }

        /// <summary>
        /// "Name;value" with a numeric value, stored in this component's data.
        /// </summary>
        internal void SetAPI_CMD_Set_Data_DWord(string data)
        {
            SendCommand(ref DataCenter.CMD_Set_Data_DWord, data);
        }

        internal void SetAPI_CMD_Set_Data(string data)
        {
            SendCommand(ref DataCenter.CMD_Set_Data, data);
        }

        /// <summary>
        /// "name#i,mode;name#j,mode"
        /// </summary>
        private void SetAPI_CMD_Mode_GamingOSDData(string data)
        {
            SendCommand(ref DataCenter.CMD_Mode_GamingOSDData, data);
        }

        /// <summary>
        /// SyncData's CurrentMode: "sync;monitor1;monitor2", each a 1-based position.
        /// </summary>
        private void SetCurrentMode_SyncData(string currentMode)
        {
            SendCommand(ref DataCenter.CMD_Mode_SyncData_Str, "CurrentMode," + currentMode);
        }

        /// <summary>
        /// SyncData's Mode_True Color: the styles each screen offers, "" when none is supported.
        /// </summary>
        private void SetData_TrueColor_SyncData(string syncStyle)
        {
            SendCommand(ref DataCenter.CMD_Mode_SyncData_Str, "Mode_True Color," + syncStyle);
        }

        private void ModifyCurrentMode_SyncData()
        {
            OverWolf_CurrentMode = string.Join(";", List_OverWolf_CurrentMode);
        }

        /// <summary>
        /// Records the mode's 1-based position among the screen's styles in its CurrentMode slot
        /// (slot 0 is the sync mode) and publishes CurrentMode.
        /// </summary>
        private void SetCurrentModeSlot(int index, string mode)
        {
            try
            {
                int position = SupportStyleList[index].IndexOf(mode);
                if (position > -1)
                    List_OverWolf_CurrentMode[index + 1] = position + 1;
                ModifyCurrentMode_SyncData();
                SetCurrentMode_SyncData(OverWolf_CurrentMode);
            }
            catch { }
        }
        #endregion

        #region Modes
        /// <summary>
        /// Applies a mode to the selected third-party monitor through the platform.
        /// </summary>
        private void SendData_Others(Enum_EyeRestMode_Others mode, bool save)
        {
            byte[][] commands = { DataCenter.CMD_Mode_Others_EyeRest, DataCenter.CMD_Mode_Others_Game, DataCenter.CMD_Mode_Others_Movie, DataCenter.CMD_Mode_Others_Customize, DataCenter.CMD_Mode_Others_Default };
            C_Client.SendData(DataCenter.ComponentID, commands[(int)mode - 1]);
            if (save)
            {
                SetAPI_CMD_Set_Data_DWord("EyeRestMode_" + UC_DetectedMonitorList[CurrentMonitorIndex] + ";" + (int)mode);
                SetCurrentModeSlot(CurrentMonitorIndex, mode.ToString());
            }
        }

        /// <summary>
        /// Applies a colour space to the notebook panel.
        /// </summary>
        private void SendData_NB(Enum_EyeRestMode_NB mode, string monitor, bool save)
        {
            SetColorThemeValue((short)mode);
            if (save)
            {
                SetAPI_CMD_Set_Data_DWord("EyeRestMode_NB;" + (int)mode);
                SetCurrentModeSlot(UC_DetectedMonitorList.FindIndex(x => x.Contains(monitor)), mode.ToString());
            }
        }

        /// <summary>
        /// Writes the notebook's colour space where its own software reads it, only when it is one
        /// that Enum_EyeRestMode_NB names and differs from the stored one. bSelfSetNBStyle is set
        /// first, so the watcher does not reload the panel's own write.
        /// </summary>
        private void SetColorThemeValue(short nbMode)
        {
            if (!Enum.IsDefined(typeof(Enum_EyeRestMode_NB), (int)nbMode) || Equals(Microsoft.Win32.Registry.GetValue(TrueColorPath, "CurrentColorSpace", null), (int)nbMode))
                return;
            bSelfSetNBStyle = true;
            Microsoft.Win32.Registry.SetValue(TrueColorPath, "CurrentColorSpace", (int)nbMode, Microsoft.Win32.RegistryValueKind.DWord);
        }
        #endregion

        #region Panels
        private void Modify_AllTypeCollapsed()
        {
            Type_Others.Visibility = Visibility.Collapsed;
            Type_GamingOSD.Visibility = Visibility.Collapsed;
            Type_NB.Visibility = Visibility.Collapsed;
            Type_Sync_MNT.Visibility = Visibility.Collapsed;
        }

        private void Modify_ListRadioButton_MNT()
        {
            Type_GamingOSD.Visibility = Visibility.Visible;
            Modify_ListRadioButton(ListRadioButton_MNT, SupportStyleList[CurrentMonitorIndex], typeof(Enum_EyeRestMode_MNT), "MNT_");
        }

        private void Modify_ListRadioButton_NB()
        {
            Type_NB.Visibility = Visibility.Visible;
            Modify_ListRadioButton(ListRadioButton_NB, SupportStyleList[UC_DetectedMonitorList.FindIndex(x => x.Contains("NB"))], typeof(Enum_EyeRestMode_NB), "NB_");
        }

        private void Modify_ListRadioButton_Sync()
        {
            Type_Sync_MNT.Visibility = Visibility.Visible;
            Modify_ListRadioButton(ListRadioButton_Sync, SyncStyleArray, typeof(Enum_EyeRestMode_MNT), "MNT_");
        }

        /// <summary>
        /// Button j shows the j-th mode, with its value as Tag; the buttons past the list are
        /// collapsed.
        /// </summary>
        private void Modify_ListRadioButton(List<RadioButton> buttons, List<string> modes, Type modeType, string type)
        {
            for (int j = 0; j < buttons.Count; j++)
            {
                buttons[j].Visibility = j < modes.Count ? Visibility.Visible : Visibility.Collapsed;
                buttons[j].Tag = j < modes.Count ? (object)Convert.ToInt32(Enum.Parse(modeType, modes[j])) : null;
                buttons[j].Content = j < modes.Count ? TryFindResource("T_TC_Eyerest_" + type + modes[j]) : null;
            }
        }
        #endregion

        #region Handlers
        private void RadioButton_EyeRestMode_Others_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.CurEyeRestMode_Others = (Enum_EyeRestMode_Others)Convert.ToUInt16((sender as RadioButton).Tag);
            SendData_Others(DataCenter.CurEyeRestMode_Others, true);
            if (DataCenter.CurEyeRestMode_Others == Enum_EyeRestMode_Others.EyeRest)
            {
                LoadEyeRestGamma();
                EyeRest_Slider_Border.Visibility = Visibility.Visible;
            }
            else
            {
                EyeRest_Slider_Border.Visibility = Visibility.Collapsed;
            }
        }

        private void RadioButton_EyeRestMode_NB_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.CurEyeRestMode_NB = (Enum_EyeRestMode_NB)Convert.ToUInt16((sender as RadioButton).Tag);
            SendData_NB(DataCenter.CurEyeRestMode_NB, "NB", true);
            LoadNBTrueColorValues();
        }
        #endregion

        #region Loading
        /// <summary>
        /// The slider opens on the value RecordEyeRestSliderValue stored, 65 when none is.
        /// </summary>
        internal void LoadEyeRestGamma()
        {
            int value = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, UC_DetectedMonitorList[CurrentMonitorIndex] + "_EyeRestSliderValue");
            EyeRest_Slider_Gamma._slider.Value = value == -1 ? 65 : value;
        }

        /// <summary>
        /// Every customize type starts from the neutral values; the stored ones override them.
        /// </summary>
        private void LoadCustomizeData(int type)
        {
            for (int i = 0; i < 4; i++)
                DataCenter.CurOptionValues[type][i] = 5;
        }

        /// <summary>
        /// The notebook's own colour software has its key.
        /// </summary>
        private bool ExistsTrueColor()
        {
            return Microsoft.Win32.Registry.GetValue(TrueColorPath, "", "") != null;
        }

        /// <summary>
        /// Its version keeps the colour space in CurrentColorSpace.
        /// </summary>
        private bool ExistsTrueColorVersion()
        {
            return Microsoft.Win32.Registry.GetValue(TrueColorPath, "CurrentColorSpace", null) != null;
        }

        /// <summary>
        /// The notebook has the wide-gamut (AdobeRGB) panel.
        /// </summary>
        private bool Check_True_Color_AdobeRGB()
        {
            return Convert.ToInt32(Microsoft.Win32.Registry.GetValue(TrueColorPath, "AdobeRGB", 0) ?? 0) != 0;
        }
        #endregion

        #region Legacy page
        /// <summary>
        /// The mode, and each type's four option values as original and current values.
        /// </summary>
        private void LoadEyeRestValues_Old()
        {
            DataCenter.CurEyeRestMode = (Enum_EyeRestMode)C_Registry.GetExternKeyIntValue(@"SOFTWARE\Wow6432Node\PELRAVEL\PELRAVEL Center\SyncData", "Mode_True Color");
            string[] names = { "Gamma_", "Level_", "Brightness_", "Contrast_" };
            for (int type = 0; type < 4; type++)
            {
                LoadCustomizeData(type);
                for (int i = 0; i < 4; i++)
                {
                    int value = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, names[i] + type);
                    if (value != -1)
                        DataCenter.CurOptionValues[type][i] = value;
                    DataCenter.OriginalOptionValues[type][i] = DataCenter.CurOptionValues[type][i];
                }
            }
        }

        private void Mode_TrueColor_EventWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            DataCenter.CurEyeRestMode = (Enum_EyeRestMode)C_Registry.GetExternKeyIntValue(@"SOFTWARE\Wow6432Node\PELRAVEL\PELRAVEL Center\SyncData", "Mode_True Color");
            this.Dispatcher.BeginInvoke(new Action(() => UserControl_Loaded(this, null)));
        }

        private void GameMode_EventWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            DataCenter.CurEyeRestMode = (Enum_EyeRestMode)C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "PromoteMode");
            this.Dispatcher.BeginInvoke(new Action(() => UserControl_Loaded(this, null)));
        }
        #endregion

        #region Data (TrueColor_GamingOSD.dat, TrueColor_NB.dat)
        /// <summary>
        /// The supported vendor monitors, each with its modes in button order, and the two name
        /// lists that CompareSupportModel reads.
        /// </summary>
        public class GamingOSDInfo
        {
            public List<C_Model> Model { get; set; }
            public List<string> OldPELRAVELMonitor { get; set; }
            public List<string> TCMSIMonitor { get; set; }
        }

        public class C_Model
        {
            public string Name { get; set; }
            public List<int> Mode { get; set; }
        }

        /// <summary>
        /// InitData[0] is a notebook with the wide-gamut panel, InitData[1] one without.
        /// </summary>
        public class NBInfo
        {
            public List<NBModes> InitData { get; set; }
        }

        public class NBModes
        {
            public List<int> CC_Mode { get; set; }
            public List<int> DC_Mode { get; set; }
        }
        #endregion
    }
}
