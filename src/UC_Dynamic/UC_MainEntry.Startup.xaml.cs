/*
 * Handles the colour-mode radio buttons, a few small button and system events, and the one-time
 * start-up of this control. The start-up routine is queued on the dispatcher. It builds the shared
 * per-mode option table, gathers the radio buttons into lists, and waits for the registry to
 * report detected monitors. It then loads OSD and notebook data and decides whether the main UI is
 * shown. Last, it starts the registry watchers and the monitor command queue. Outgoing commands
 * reuse static byte arrays in DataCenter: each is resized in place and refilled before every send.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using static MonitorControlLibrary.MonitorUnit;

using CS_CommonAPI;

namespace UC_True_Color
{
    /// <summary>
    /// UC_MainEntry.xaml 的互動邏輯
    /// </summary>
    public partial class UC_MainEntry : UserControl
    {
        #region EVENT~Others_Custom_Color
        /// <summary>
        /// The radio button's Tag picks a row of DataCenter.CurOptionValues; its four columns hold
        /// gamma, level, brightness and contrast. Mode 0 pushes its row into rows 1 to 3. Any other
        /// mode reloads its own row and then overlays any values found in the registry.
        /// </summary>
        private void Others_Custom_Color_Checked(object sender, RoutedEventArgs e)
        {
            // The sender must be a RadioButton whose Tag converts to an int, and that int must be
            // a valid row index of CurOptionValues.
            DataCenter.CurEyeRestType = Convert.ToInt32((sender as RadioButton).Tag);

            if (DataCenter.CurEyeRestType == 0)
            {
                // The loop bound assumes CurOptionValues has at least four rows.
                for (int i = 1; i < 4; i++)//Restore and override the confirmed value of the others mode
                {
                    DataCenter.CurOptionValues[i][0] = DataCenter.CurOptionValues[0][0];
                    DataCenter.CurOptionValues[i][1] = DataCenter.CurOptionValues[0][1];
                    DataCenter.CurOptionValues[i][2] = DataCenter.CurOptionValues[0][2];
                    DataCenter.CurOptionValues[i][3] = DataCenter.CurOptionValues[0][3];
                }

                // Mode 0 refreshes the sliders with the flag set to true, while the custom branch
                // below passes false.
                Slider_Gamma.SetFeedBackValue(true, DataCenter.CurOptionValues[0][0]);
                Slider_Level.SetFeedBackValue(true, DataCenter.CurOptionValues[0][1]);
                Slider_Brightness.SetFeedBackValue(true, DataCenter.CurOptionValues[0][2]);
                Slider_Contrast.SetFeedBackValue(true, DataCenter.CurOptionValues[0][3]);
            }
            else
            {
                // Loads the stored data for the chosen mode first, so that any registry values
                // read next override it.
                LoadCustomizeData(DataCenter.CurEyeRestType);

                int CheckGamma = 0, CheckLevel = 0, CheckBrightness = 0, CheckContrast = 0;

                // With bNewPage set, the key names carry the current monitor's name. For monitor
                // "M1" in mode 2 the key is "M1_Gamma_2"; otherwise it is just "Gamma_2".
                if (bNewPage == true)
                {
                    CheckGamma = C_Registry.GetKeyIntValue("Component\\True Color\\Data", UC_DetectedMonitorList[CurrentMonitorIndex] + "_Gamma_" + DataCenter.CurEyeRestType.ToString());
                    CheckLevel = C_Registry.GetKeyIntValue("Component\\True Color\\Data", UC_DetectedMonitorList[CurrentMonitorIndex] + "_Level_" + DataCenter.CurEyeRestType.ToString());
                    CheckBrightness = C_Registry.GetKeyIntValue("Component\\True Color\\Data", UC_DetectedMonitorList[CurrentMonitorIndex] + "_Brightness_" + DataCenter.CurEyeRestType.ToString());
                    CheckContrast = C_Registry.GetKeyIntValue("Component\\True Color\\Data", UC_DetectedMonitorList[CurrentMonitorIndex] + "_Contrast_" + DataCenter.CurEyeRestType.ToString());
                }
                else
                {
                    CheckGamma = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "Gamma_" + DataCenter.CurEyeRestType.ToString());
                    CheckLevel = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "Level_" + DataCenter.CurEyeRestType.ToString());
                    CheckBrightness = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "Brightness_" + DataCenter.CurEyeRestType.ToString());
                    CheckContrast = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "Contrast_" + DataCenter.CurEyeRestType.ToString());
                }

                // A registry value of -1 keeps what LoadCustomizeData put in the row; any other
                // value replaces it. For example, CheckGamma 40 sets column 0 to 40, while -1
                // leaves it unchanged.
                DataCenter.CurOptionValues[DataCenter.CurEyeRestType][0] = (CheckGamma == -1) ? DataCenter.CurOptionValues[DataCenter.CurEyeRestType][0] : CheckGamma;
                DataCenter.CurOptionValues[DataCenter.CurEyeRestType][1] = (CheckLevel == -1) ? DataCenter.CurOptionValues[DataCenter.CurEyeRestType][1] : CheckLevel;
                DataCenter.CurOptionValues[DataCenter.CurEyeRestType][2] = (CheckBrightness == -1) ? DataCenter.CurOptionValues[DataCenter.CurEyeRestType][2] : CheckBrightness;
                DataCenter.CurOptionValues[DataCenter.CurEyeRestType][3] = (CheckContrast == -1) ? DataCenter.CurOptionValues[DataCenter.CurEyeRestType][3] : CheckContrast;

                Slider_Gamma.SetFeedBackValue(false, DataCenter.CurOptionValues[DataCenter.CurEyeRestType][0]);
                Slider_Level.SetFeedBackValue(false, DataCenter.CurOptionValues[DataCenter.CurEyeRestType][1]);
                Slider_Brightness.SetFeedBackValue(false, DataCenter.CurOptionValues[DataCenter.CurEyeRestType][2]);
                Slider_Contrast.SetFeedBackValue(false, DataCenter.CurOptionValues[DataCenter.CurEyeRestType][3]);
            }
        }
        #endregion

        #region Function

        /// <summary>
        /// Sends a text command. The UTF-8 bytes of the name go after an 8-byte header, and any
        /// exception is swallowed. For "Reset" (5 bytes) the array becomes 13 bytes long, with the
        /// name in bytes 8 to 12.
        /// </summary>
        void Send_ActionData(string ActionDataName)
        {
            try
            {
                byte[] Array_Info = Encoding.UTF8.GetBytes(ActionDataName);
                // Array.Resize keeps the existing first 8 bytes as the header. Because it also
                // shrinks the array, no bytes from a longer earlier name remain at the end.
                Array.Resize(ref DataCenter.CMD_ActionData, 8 + Array_Info.Length);
                Array.Copy(Array_Info, 0, DataCenter.CMD_ActionData, 8, Array_Info.Length);
                C_Client.SendData(9999, DataCenter.CMD_ActionData);
            }
            catch
            {
            }
        }


        /// <summary>
        /// 記錄並保存當前EyeRest滑桿的值
        /// </summary>
        public void RecordEyeRestSliderValue()
        {
            try
            {
                // The payload is a single string in the form "<monitor>;<value>", with the current
                // slider value, rounded to the whole number a DWORD holds, after the semicolon. The
                // monitor is looked up through DataCenter.MainEntry, so it must already be set.
                DataCenter.MainEntry.SetAPI_CMD_Set_Data_DWord(DataCenter.MainEntry.UC_DetectedMonitorList[DataCenter.MainEntry.CurrentMonitorIndex] + "_EyeRestSliderValue;" +
                    Convert.ToInt32(EyeRest_Slider_Gamma._slider.Value).ToString()
                );
            }
            catch
            {
            }
        }

        #endregion

        #region EVENT~EyeRestGamma_DefaultSetting_Click
        private void EyeRestGamma_DefaultSetting_Click(object sender, RoutedEventArgs e)
        {
            // Setting Value raises the slider's ValueChanged event only when the value actually
            // changes, so clicking while the slider is already at 65 notifies nothing.
            EyeRest_Slider_Gamma._slider.Value = 65;
        }
        #endregion

        #region Hook Change Display Mode Event
        /// <summary>
        /// SystemEvents can raise this event off the UI thread. The flag is set right away, but the
        /// visibility change is marshalled to the dispatcher.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            IsDisplaySettingsChanged = true;

            Action action = new Action(() =>
            {
                Type_RelaunchWindow.Visibility = Visibility.Visible;
            }
            );

            this.Dispatcher.BeginInvoke(action);
        }
        #endregion


        #region EVENT~btn_WarningView_Ok_Click
        private void Btn_WarningView_Ok_Click(object sender, RoutedEventArgs e)
        {
            // Only hides the pop-up window and touches no other state.
            Grid_Warning_PopWindow.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region 初始化
        /// <summary>
        /// The whole body is queued with BeginInvoke, so it runs after the current dispatcher work.
        /// The surrounding try only covers the queuing call; exceptions thrown inside the queued
        /// body are not caught here.
        /// </summary>
        private void initRun()
        {
            try
            {
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // Path_RegData is only used later for the MonitorIndex_UC lookup; the other
                    // reads in this method use the literal "True Color" path.
                    DataCenter.Path_RegData = "Component\\" + DataCenter.ComponentName + "\\Data";

                    // Each row is recreated as four zeros before LoadCustomizeData runs for it.
                    // OriginalOptionValues must have at least as many rows as CurOptionValues.
                    for (int i = 0; i < DataCenter.CurOptionValues.Length; i++)
                    {
                        DataCenter.OriginalOptionValues[i] = new int[4];
                        DataCenter.CurOptionValues[i] = new int[4];
                        LoadCustomizeData(i);
                    }

                    // The lists are cleared before they are filled, so running this method again
                    // does not duplicate entries. A list position matches the number in the button
                    // name minus one.
                    ListRadioButton_MNT.Clear();
                    ListRadioButton_MNT.Add(Mode_MNT_1);
                    ListRadioButton_MNT.Add(Mode_MNT_2);
                    ListRadioButton_MNT.Add(Mode_MNT_3);
                    ListRadioButton_MNT.Add(Mode_MNT_4);
                    ListRadioButton_MNT.Add(Mode_MNT_5);
                    ListRadioButton_MNT.Add(Mode_MNT_6);
                    ListRadioButton_MNT.Add(Mode_MNT_7);
                    ListRadioButton_MNT.Add(Mode_MNT_8);
                    ListRadioButton_MNT.Add(Mode_MNT_9);
                    ListRadioButton_MNT.Add(Mode_MNT_10);
                    ListRadioButton_MNT.Add(Mode_MNT_11);

                    ListRadioButton_NB.Clear();
                    ListRadioButton_NB.Add(Mode_NB_1);
                    ListRadioButton_NB.Add(Mode_NB_2);
                    ListRadioButton_NB.Add(Mode_NB_3);
                    ListRadioButton_NB.Add(Mode_NB_4);
                    ListRadioButton_NB.Add(Mode_NB_5);
                    ListRadioButton_NB.Add(Mode_NB_6);
                    ListRadioButton_NB.Add(Mode_NB_7);
                    ListRadioButton_NB.Add(Mode_NB_8);

                    ListRadioButton_Sync.Clear();
                    ListRadioButton_Sync.Add(Mode_Sync_MNT_1);
                    ListRadioButton_Sync.Add(Mode_Sync_MNT_2);
                    ListRadioButton_Sync.Add(Mode_Sync_MNT_3);
                    ListRadioButton_Sync.Add(Mode_Sync_MNT_4);
                    ListRadioButton_Sync.Add(Mode_Sync_MNT_5);
                    ListRadioButton_Sync.Add(Mode_Sync_MNT_6);
                    ListRadioButton_Sync.Add(Mode_Sync_MNT_7);
                    ListRadioButton_Sync.Add(Mode_Sync_MNT_8);
                    ListRadioButton_Sync.Add(Mode_Sync_MNT_9);
                    ListRadioButton_Sync.Add(Mode_Sync_MNT_10);
                    ListRadioButton_Sync.Add(Mode_Sync_MNT_11);

                    // The elements stay null until InitialFunctionStackBtnArray fills them, which
                    // is why the later replay loop skips nulls.
                    StackButtonArray = new UserControl_SyncBTN[StackButtonArraySize];



                    //UC取得API抓到的螢幕台數
                    string ApiDetectedMonitorListString = C_Registry.GetKeyValue("Component\\True Color\\Data", "List_ControlName_API");

                    // If the value is still empty after 20 tries (about 10 seconds), start-up goes
                    // on with the empty string.
                    if (string.IsNullOrEmpty(ApiDetectedMonitorListString))
                    {
                        // Polls every 500 ms until the registry value is non-empty, for at most 20
                        // tries.
                        for (int i = 0; (string.IsNullOrEmpty(ApiDetectedMonitorListString) && i < 20); i++)
                        {
                            if (string.IsNullOrEmpty(C_Registry.GetKeyValue("Component\\True Color\\Data", "List_ControlName_API")))
                            {
                                // The condition is always false, so SpinUntil simply waits out the
                                // full 500 ms timeout.
                                SpinWait.SpinUntil(() => false, 500);
                            }
                            else
                            {
                                ApiDetectedMonitorListString = C_Registry.GetKeyValue("Component\\True Color\\Data", "List_ControlName_API");
                                break;
                            }
                        }
                    }

                    // "A,B" gives ["A","B"], but an empty string gives a one-element list holding
                    // "". That is why the no-monitor branch checks that the first item is
                    // non-empty, not just that Count is above zero.
                    API_DetectedMonitorList = new List<string>(ApiDetectedMonitorListString.Split(','));

                    // When the key is missing, the command goes out with an empty payload. The
                    // array is cut down to its 1-byte prefix.
                    if (C_Registry.IsKeyNameExist("Component\\True Color\\Data", "DetectedMonitorList") == false)
                    {
                        JSON_Bytes = Encoding.UTF8.GetBytes("");

                        Array.Resize(ref DataCenter.CMD_Set_Data_DetectedMonitorList, 1 + JSON_Bytes.Length);
                        Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Set_Data_DetectedMonitorList, 1, JSON_Bytes.Length);
                        C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Set_Data_DetectedMonitorList);
                    }

                    //OSD
                    OSD_Init();
                    LoadGamingOSDData();

                    // The True Color watcher, the panel check and the value load run only on
                    // notebooks, and only when both flags are true after LoadNBData.
                    if (DataCenter.PlatformInfo.PlatformType == CS_CommonAPI.Enum_Platform.Notebook)
                    {
                        LoadNBData();

                        if (bExistsTrueColor == true && bExistsTrueColorVersion == true)
                        {
                            C_WatcherHandler.StartWatcher(NBTrueColor_EventWatcher_EventArrived);
                            bExistsPanel = Check_True_Color_AdobeRGB();
                            LoadNBTrueColorValues();
                        }
                    }
                    CompareSupportModel();

                    // When no supported monitor was matched, True Color is turned off and the sync
                    // data is cleared. The byte sent to MainUI is 1 if the API reported at least
                    // one named monitor, and 2 otherwise.
                    if (UC_DetectedMonitorList.Count <= 0)
                    {
                        bSupportTrueColor = false;
                        SetData_TrueColor_SyncData("");
                        MainUISet = false;
                        if (API_DetectedMonitorList.Count > 0 && !string.IsNullOrEmpty(API_DetectedMonitorList[0]))
                        {
                            Type_WhiteWindow.Visibility = Visibility.Visible;
                            Grid_Warning_PopWindow.Visibility = Visibility.Collapsed;

                            this.Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                // The single payload byte lands at index 8, after the 8 header
                                // bytes that Resize keeps.
                                byte[] Array_Info = new byte[] { 1 };
                                Array.Resize(ref DataCenter.CMD_Show_TrueColor, 8 + Array_Info.Length);
                                Array.Copy(Array_Info, 0, DataCenter.CMD_Show_TrueColor, 8, Array_Info.Length);
                                DataCenter.Transfer_ToUI("MainUI", DataCenter.CMD_Show_TrueColor);
                            }));
                        }
                        else
                        {
                            this.Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                byte[] Array_Info = new byte[] { 2 };
                                Array.Resize(ref DataCenter.CMD_Show_TrueColor, 8 + Array_Info.Length);
                                Array.Copy(Array_Info, 0, DataCenter.CMD_Show_TrueColor, 8, Array_Info.Length);
                                DataCenter.Transfer_ToUI("MainUI", DataCenter.CMD_Show_TrueColor);
                            }));
                            Log.LibLogWriter("InitRun_Not Show", false);
                        }
                    }
                    else
                    {
                        // Runs only when at least one supported monitor was matched.
                        CompareAll();
                    }

                    // The watchers start only after the initial data is loaded, so their handlers
                    // see an already-filled state.
                    C_WatcherHandler.StartWatcher(List_ControlName_EventWatcher_EventArrived);
                    C_WatcherHandler.StartWatcher(CurrentMonitor_EventWatcher_EventArrived);
                    C_WatcherHandler.StartWatcher(CurrentMode_EventWatcher_EventArrived);
                    C_WatcherHandler.StartWatcher(AuoMode_EventWatcher_EventArrived);

                    if (DataCenter.PlatformInfo.PlatformType == Enum_Platform.Notebook)
                    {
                        // The ColorTheme watcher starts only if the key exists. When its value is
                        // 0, the handler is called once with null arguments to apply the current
                        // theme without waiting for a change.
                        if (C_Registry.IsKeyNameExist("Component\\Base Module\\GameData", "ColorTheme"))
                        {
                            C_WatcherHandler.StartWatcher(ColorTheme_EventWatcher_EventArrived);

                            try
                            {
                                if (C_Registry.GetKeyIntValue("Component\\Base Module\\GameData", "ColorTheme") == 0)
                                    ColorTheme_EventWatcher_EventArrived(null, null);
                            }
                            catch { }
                        }
                    }



                    // This is checked after the possible send above, so the watcher starts only if
                    // the key exists at this point.
                    if (C_Registry.IsKeyNameExist("Component\\True Color\\Data", "DetectedMonitorList"))
                    {
                        C_WatcherHandler.StartWatcher(DetectedMonitorList_EventWatcher_EventArrived);
                    }
                    //set
                    JSON_Bytes = Encoding.UTF8.GetBytes("1");

                    // The payload is the text "1" after the array's 1-byte prefix.
                    Array.Resize(ref DataCenter.CMD_Send_TrueColorIsVisible, 1 + JSON_Bytes.Length);
                    Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Send_TrueColorIsVisible, 1, JSON_Bytes.Length);
                    C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Send_TrueColorIsVisible);

                    // A nested BeginInvoke runs after the rest of this body. It replays a click,
                    // with null event arguments, on every stack button that was created, but only
                    // when MainEntry is set.
                    if (C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "MonitorIndex_UC") > -1)
                    {
                        this.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            if (DataCenter.MainEntry != null)
                            {
                                InitialFunctionStackBtnArray();
                                for (int i = 0; i < StackButtonArray.Length; i++)
                                {
                                    if (StackButtonArray[i] != null)
                                    {
                                        stack_button_Click(StackButtonArray[i].stack_button, null);
                                    }
                                }
                            }
                        }));
                    }

                    //Hook Change Display Mode Event
                    Microsoft.Win32.SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);


                    // With exactly one detected monitor, the handler is run once right away, so
                    // that monitor is applied without waiting for a registry change.
                    if (C_Registry.IsKeyNameExist("Component\\True Color\\Data", "MonitorIndex_UC"))
                    {
                        C_WatcherHandler.StartWatcher(MonitorIndex_UC_EventWatcher_EventArrived);
                        if (UC_DetectedMonitorList.Count == 1)
                        {
                            MonitorIndex_UC_EventWatcher_EventArrived(null, null);
                        }

                    }


                    C_WatcherHandler.StartWatcher(Reg_NGM_Command_EventWatcher);
                    // Both objects come from GetInstance calls rather than being constructed here.
                    monitorUnit = MonitorControlLibrary.MonitorUnit.GetInstance();
                    sendMonitorCmd = SendMonitorCmd.GetInstance();
                    // The completion handler is attached before Start, so any command that
                    // finishes once the queue runs reaches it.
                    sendMonitorCmd.OnCmdFinished += new SendMonitorCmd.dlg_OnCmdFinished(SendMonitorCmd_OnCmdFinished);

                    sendMonitorCmd.Start(); //start or reset command queue


                }));
            }
            catch (Exception ex)
            {

            }
        }
        #endregion
    }
}
