/*
 * Two event handlers keep the True Color panel in step with values stored under the SyncData
 * registry key: one reacts to a new current mode, the other to a new current monitor. Both do
 * nothing unless the component's Data key exists. Both move their work onto the control's
 * dispatcher, because WPF controls may only be touched from their own thread. Both read a 1-based
 * monitor number, where 0 means every monitor in sync, and collapse all type panels before showing
 * one. They share the per-control state: CurrentMonitorIndex, bOthersChecked, the AllSync box, the
 * detected monitor lists and the DataCenter current-mode fields.
 */
using System;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CS_CommonAPI;

namespace UC_True_Color
{
    public partial class UC_MainEntry : UserControl
    {
        #region Other event trigger

        /// <summary>
        /// Handles a change of the "CurrentMode" value. The value is a ';'-separated list of
        /// 1-based style numbers: slot 0 is for synced mode and slot n is for monitor n. The entry
        /// that CurrentMonitor selects is applied.
        /// </summary>
        internal void CurrentMode_EventWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            if (!C_Registry.IsKeyExist("Component\\True Color\\Data"))
                return;
            // When bCurrentModeChange is false, mode changes are ignored.
            if (bCurrentModeChange == false)
                return;
            // Invoke blocks until the lambda has run on the UI thread, so the controls below are
            // changed one after another.
            this.Dispatcher.Invoke(() =>
            {
                string strKey = @"SOFTWARE\Wow6432Node\PELRAVEL\PELRAVEL Center\SyncData";
                string strValueName = "CurrentMode";
                string Reg_CurrentModeArray = C_Registry.GetExternKeyValue(strKey, strValueName);
                // A value of exactly ";" holds no modes, so nothing is applied.
                if (Reg_CurrentModeArray.Equals(";"))
                    return;
                string[] CurrentModeArray = Reg_CurrentModeArray.Split(';');

                int Reg_CurrentMonitor = C_Registry.GetExternKeyIntValue(strKey, "CurrentMonitor");
                // A negative monitor number is ignored, and no panel is collapsed.
                if (Reg_CurrentMonitor < 0)
                    return;
                // A monitor number past the monitors the panel knows about falls back to monitor
                // 1. The fallback is also sent out as "CurrentMonitor,1" so the other side stays
                // in step.
                if ((Reg_CurrentMonitor - 1) >= UC_DetectedMonitorList.Count)
                {
                    Reg_CurrentMonitor = 1;
                    string strTemp = "CurrentMonitor," + 1.ToString();
                    JSON_Bytes = System.Text.Encoding.UTF8.GetBytes(strTemp);
                    // Resize keeps the existing first byte of the command buffer, and the text is
                    // copied in after it. "CurrentMonitor,1" is 16 bytes, so the buffer becomes 17
                    // bytes long.
                    Array.Resize(ref DataCenter.CMD_Mode_SyncData_DWord, 1 + JSON_Bytes.Length);
                    Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Mode_SyncData_DWord, 1, JSON_Bytes.Length);
                    C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Mode_SyncData_DWord);
                }
                // Every type panel is hidden first, so only the branch below decides which one
                // shows.
                Modify_AllTypeCollapsed();
                if (Reg_CurrentMonitor == 0)
                {
                    // Monitor 0 means synced mode. That mode comes from slot 0 of the list and is
                    // looked up in SyncStyleArray by its 1-based number.
                    Modify_ListRadioButton_Sync();

                    int CurrentMode = System.Convert.ToInt16(CurrentModeArray[0]);
                    string StyleName = SyncStyleArray[(CurrentMode - 1)];
                    // The style name must match a member name of the enum. Its numeric value is
                    // then compared with the buttons' Tag values.
                    DataCenter.CurEyeRestMode_Sync = (Enum_EyeRestMode_MNT)Enum.Parse(typeof(Enum_EyeRestMode_MNT), StyleName);
                    bool bFindStyle = false;
                    for (int i = 0; i < ListRadioButton_Sync.Count; i++)
                    {
                        if (System.Convert.ToInt16(ListRadioButton_Sync[i].Tag) == (int)DataCenter.CurEyeRestMode_Sync)
                        {
                            ListRadioButton_Sync[i].IsChecked = true;
                            bFindStyle = true;
                            break;
                        }
                    }
                    // When no button's Tag matches, the first button is checked, but the parsed
                    // mode is still the one that gets sent.
                    if (bFindStyle == false)
                        ListRadioButton_Sync[0].IsChecked = true;
                    SendData_Sync(DataCenter.CurEyeRestMode_Sync);
                }
                else
                {
                    // The 1-based monitor number becomes a 0-based index into
                    // UC_DetectedMonitorList and SupportStyleList.
                    CurrentMonitorIndex = Reg_CurrentMonitor - 1;
                    // The target type is chosen from the detected monitor's name. "PELRAVEL" is
                    // tested before "NB", so a name that contains both is treated as the vendor
                    // monitor.
                    if (UC_DetectedMonitorList[CurrentMonitorIndex].Contains("PELRAVEL"))
                    {
                        bOthersChecked = false;
                        AllSync.IsChecked = false;
                        Modify_ListRadioButton_MNT();

                        // Slot 0 belongs to synced mode, so the 1-based monitor number indexes the
                        // list directly. For "3;2;5" with CurrentMonitor 2, slot 2 gives "5", and
                        // the style is SupportStyleList[1][4].
                        int CurrentMode = System.Convert.ToInt16(CurrentModeArray[Reg_CurrentMonitor]);
                        // SupportStyleList holds a style list for each monitor. The mode is 1-based
                        // within that monitor's list.
                        string StyleName = SupportStyleList[(CurrentMonitorIndex)][CurrentMode - 1];
                        DataCenter.CurEyeRestMode_GamingOSD = (Enum_EyeRestMode_MNT)Enum.Parse(typeof(Enum_EyeRestMode_MNT), StyleName);
                        bool bFindStyle = false;
                        for (int i = 0; i < ListRadioButton_MNT.Count; i++)
                        {
                            if (System.Convert.ToInt16(ListRadioButton_MNT[i].Tag) == (int)DataCenter.CurEyeRestMode_GamingOSD)
                            {
                                ListRadioButton_MNT[i].IsChecked = true;
                                // Checking the button does not apply the mode by itself. The click
                                // handler is called directly, with null args, to apply it. In the
                                // fallback below, the first button is only checked.
                                RadioButton_EyeRestMode_MNT_Click(ListRadioButton_MNT[i], null);
                                bFindStyle = true;
                                break;
                            }
                        }
                        if (bFindStyle == false)
                        {
                            ListRadioButton_MNT[0].IsChecked = true;
                        }
                    }
                    else if (UC_DetectedMonitorList[CurrentMonitorIndex].Contains("NB"))
                    {
                        bOthersChecked = false;
                        AllSync.IsChecked = false;
                        // Same steps as the PELRAVEL branch, but with the notebook button list and
                        // enum. The mode is sent through SendData_NB instead of a click handler.
                        Modify_ListRadioButton_NB();

                        int CurrentMode = System.Convert.ToInt16(CurrentModeArray[Reg_CurrentMonitor]);
                        string StyleName = SupportStyleList[(CurrentMonitorIndex)][CurrentMode - 1];
                        DataCenter.CurEyeRestMode_NB = (Enum_EyeRestMode_NB)Enum.Parse(typeof(Enum_EyeRestMode_NB), StyleName);
                        bool bFindStyle = false;
                        for (int i = 0; i < ListRadioButton_NB.Count; i++)
                        {
                            if (System.Convert.ToInt16(ListRadioButton_NB[i].Tag) == (int)DataCenter.CurEyeRestMode_NB)
                            {
                                ListRadioButton_NB[i].IsChecked = true;
                                bFindStyle = true;
                                break;
                            }
                        }
                        if (bFindStyle == false)
                            ListRadioButton_NB[0].IsChecked = true;
                        SendData_NB(DataCenter.CurEyeRestMode_NB, "NB", true);

                    }
                    else
                    {
                        // Any other monitor type goes through the "Others" path. AllSync is
                        // enabled here, and its checked state is left alone.
                        AllSync.IsEnabled = true;
                        int CurrentMode = System.Convert.ToInt16(CurrentModeArray[Reg_CurrentMonitor]);
                        string StyleName = SupportStyleList[(CurrentMonitorIndex)][CurrentMode - 1];
                        DataCenter.CurEyeRestMode_Others = (Enum_EyeRestMode_Others)Enum.Parse(typeof(Enum_EyeRestMode_Others), StyleName);

                        SendData_Others(DataCenter.CurEyeRestMode_Others, true);
                        ModifyUIButton("Others");
                        bOthersChecked = true;
                        Type_Others.Visibility = Visibility.Visible;
                        // The eye-rest slider is shown only for the EyeRest mode. Hidden, unlike
                        // Collapsed, still keeps its layout space.
                        if (DataCenter.CurEyeRestMode_Others == Enum_EyeRestMode_Others.EyeRest)
                        {
                            EyeRest_Slider_Border.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            EyeRest_Slider_Border.Visibility = Visibility.Hidden;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Handles a change of the "CurrentMonitor" value. It selects that monitor's button and
        /// type panel, then re-sends the stored modes from this component's own registry data.
        /// Monitor 0 shows the sync panel.
        /// </summary>
        internal void CurrentMonitor_EventWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            if (!C_Registry.IsKeyExist("Component\\True Color\\Data"))
                return;
            // While bSelfApply is set, changes to the monitor value are ignored.
            if (bSelfApply == true)
                return;
            this.Dispatcher.Invoke(() =>
            {
                string strKey = @"SOFTWARE\Wow6432Node\PELRAVEL\PELRAVEL Center\SyncData";
                string strValueName = "";
                strValueName = "CurrentMonitor";
                int Reg_CurrentMonitor = C_Registry.GetExternKeyIntValue(strKey, strValueName);
                if (Reg_CurrentMonitor < 0)
                    return;
                // A nonzero number past the detected list ends after this collapse and after
                // AllSync is unchecked. No panel or button is selected.
                Modify_AllTypeCollapsed();
                if (Reg_CurrentMonitor != 0)
                {
                    CurrentMonitorIndex = Reg_CurrentMonitor - 1;
                    bOthersChecked = false;
                    AllSync.IsChecked = false;
                    if (UC_DetectedMonitorList.Count > CurrentMonitorIndex)
                    {
                        if (UC_DetectedMonitorList[CurrentMonitorIndex].Contains("NB"))
                        {
                            Modify_ListRadioButton_NB();
                            ModifyUIButton("NB");
                            // Every monitor button is unchecked, with null slots skipped, and then
                            // the current one is checked, so exactly that button is left checked.
                            for (int i = 0; i < StackButtonArray.Length; i++)
                            {
                                if (StackButtonArray[i] != null) StackButtonArray[i].stack_button.IsChecked = false;
                            }
                            StackButtonArray[CurrentMonitorIndex].stack_button.IsChecked = true;
                            string CMD_GamingOSDData_Format = "";
                            // The loop goes over every detected monitor, not just the selected
                            // one. Each NB entry re-sends the single stored "EyeRestMode_NB"
                            // value. Each PELRAVEL entry reads its own "EyeRestMode_<name>" value.
                            // In this handler NB is tested first, so a name containing both is
                            // sent as NB.
                            for (int i = 0; i < UC_DetectedMonitorList.Count; i++)
                            {
                                if (UC_DetectedMonitorList[i].Contains("NB"))
                                {
                                    RegNBData = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "EyeRestMode_NB");
                                    DataCenter.CurEyeRestMode_NB = (Enum_EyeRestMode_NB)RegNBData;
                                    SendData_NB(DataCenter.CurEyeRestMode_NB, "NB", true);
                                }
                                else if (UC_DetectedMonitorList[i].Contains("PELRAVEL"))
                                {
                                    RegGamingOSDData = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "EyeRestMode_" + UC_DetectedMonitorList[i]);
                                    DataCenter.CurEyeRestMode_GamingOSD = (Enum_EyeRestMode_MNT)RegGamingOSDData;
                                    // The entries build a "name,mode" list joined by ';'. For
                                    // example, monitors "PELRAVEL#1" with mode 3 and
                                    // "PELRAVEL_Summit#2" with mode 5 give
                                    // "PELRAVEL#1,3;PELRAVEL_Summit#2,5".
                                    if (CMD_GamingOSDData_Format == "")
                                        CMD_GamingOSDData_Format = UC_DetectedMonitorList[i] + "," + RegGamingOSDData.ToString();
                                    else
                                        CMD_GamingOSDData_Format = CMD_GamingOSDData_Format + ";" + UC_DetectedMonitorList[i] + "," + RegGamingOSDData.ToString();
                                    // This check always holds, because the enclosing else-if
                                    // already required "PELRAVEL".
                                    if (UC_DetectedMonitorList[i].Contains("PELRAVEL"))
                                    {
                                        int _Index = 0;
                                        // The monitor index is the text between the first and
                                        // second '#', and it is 0 when there is no '#'.
                                        // "PELRAVEL_Summit#2" gives index 2.
                                        if (UC_DetectedMonitorList[i].IndexOf("#") != -1)
                                            _Index = System.Convert.ToUInt16(UC_DetectedMonitorList[i].Split(new char[] { '#' })[1]);

                                        // The last argument is 1 for "_Creator", 2 for "_Summit"
                                        // and 3 for any other name. "_Creator" is tested first.
                                        if (UC_DetectedMonitorList[i].IndexOf("_Creator") != -1)

                                            SetMonitorModeByIndex(_Index, System.Convert.ToInt16(RegGamingOSDData), 1);
                                        else if (UC_DetectedMonitorList[i].IndexOf("_Summit") != -1)

                                            SetMonitorModeByIndex(_Index, System.Convert.ToInt16(RegGamingOSDData), 2);
                                        else

                                            SetMonitorModeByIndex(_Index, System.Convert.ToInt16(RegGamingOSDData), 3);
                                    }
                                }
                            }
                            // The combined list is sent once, and only when at least one PELRAVEL
                            // monitor was found.
                            if (CMD_GamingOSDData_Format != "")
                                SetAPI_CMD_Mode_GamingOSDData(CMD_GamingOSDData_Format);
                        }
                        else if (UC_DetectedMonitorList[CurrentMonitorIndex].Contains("PELRAVEL"))
                        {
                            // Same as the NB branch, except SetMonitorModeByIndex is not called
                            // for the PELRAVEL monitors.
                            Modify_ListRadioButton_MNT();
                            ModifyUIButton("GamingOSD");
                            for (int i = 0; i < StackButtonArray.Length; i++)
                            {
                                if (StackButtonArray[i] != null) StackButtonArray[i].stack_button.IsChecked = false;
                            }
                            StackButtonArray[CurrentMonitorIndex].stack_button.IsChecked = true;
                            string CMD_GamingOSDData_Format = "";
                            for (int i = 0; i < UC_DetectedMonitorList.Count; i++)
                            {
                                if (UC_DetectedMonitorList[i].Contains("NB"))
                                {
                                    RegNBData = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "EyeRestMode_NB");
                                    DataCenter.CurEyeRestMode_NB = (Enum_EyeRestMode_NB)RegNBData;
                                    SendData_NB(DataCenter.CurEyeRestMode_NB, "NB", true);
                                }
                                else if (UC_DetectedMonitorList[i].Contains("PELRAVEL"))
                                {
                                    RegGamingOSDData = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "EyeRestMode_" + UC_DetectedMonitorList[i]);
                                    DataCenter.CurEyeRestMode_GamingOSD = (Enum_EyeRestMode_MNT)RegGamingOSDData;
                                    if (CMD_GamingOSDData_Format == "")
                                        CMD_GamingOSDData_Format = UC_DetectedMonitorList[i] + "," + RegGamingOSDData.ToString();
                                    else
                                        CMD_GamingOSDData_Format = CMD_GamingOSDData_Format + ";" + UC_DetectedMonitorList[i] + "," + RegGamingOSDData.ToString();
                                }
                            }
                            if (CMD_GamingOSDData_Format != "")
                                SetAPI_CMD_Mode_GamingOSDData(CMD_GamingOSDData_Format);
                        }
                        else
                        {
                            // The 0-based UI index is sent first. Then the index of every API-list
                            // entry with the same name is sent, so duplicate names send more than
                            // one "MonitorIndex_API" command.
                            string strApply = "MonitorIndex_UC;" + CurrentMonitorIndex;
                            SetAPI_CMD_Set_Data_DWord(strApply);

                            // This check always holds in this branch, because the branches above
                            // have already taken PELRAVEL and NB names.
                            if (!UC_DetectedMonitorList[CurrentMonitorIndex].Contains("PELRAVEL") && !UC_DetectedMonitorList[CurrentMonitorIndex].Contains("NB"))
                            {
                                for (int i = 0; i < API_DetectedMonitorList.Count; i++)
                                {
                                    if (UC_DetectedMonitorList[CurrentMonitorIndex] == API_DetectedMonitorList[i])
                                    {
                                        strApply = "MonitorIndex_API;" + i;
                                        SetAPI_CMD_Set_Data_DWord(strApply);
                                    }
                                }
                            }
                            for (int i = 0; i < StackButtonArray.Length; i++)
                            {
                                if (StackButtonArray[i] != null) StackButtonArray[i].stack_button.IsChecked = false;
                            }
                            StackButtonArray[CurrentMonitorIndex].stack_button.IsChecked = true;
                            RegOthersData = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "EyeRestMode_" + UC_DetectedMonitorList[CurrentMonitorIndex]);
                            // Unlike the NB and PELRAVEL reads above, this read has a fallback: -1
                            // becomes 5 before the cast.
                            if (RegOthersData == -1) RegOthersData = 5;
                            DataCenter.CurEyeRestMode_Others = (Enum_EyeRestMode_Others)RegOthersData;
                            SendData_Others(DataCenter.CurEyeRestMode_Others, true);
                            ModifyUIButton("Others");
                            bOthersChecked = true;
                            Type_Others.Visibility = Visibility.Visible;
                        }
                    }
                }
                else
                {
                    // Monitor 0 shows the sync panel and checks AllSync. No mode is read or sent
                    // here.
                    Type_Sync_MNT.Visibility = Visibility.Visible;
                    AllSync.IsChecked = true;
                }
            });
        }
        #endregion
    }
}
