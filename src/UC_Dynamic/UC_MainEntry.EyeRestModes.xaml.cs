/*
 * Keeps the True Color eye-rest mode pickers in step with the stored and hardware state, and
 * pushes the user's choices back out to the screens. Reading goes one way: the current mode comes
 * from the monitor through sendMonitorCmd, from registry values, or from the laptop
 * CurrentColorSpace value. It is stored in a DataCenter.CurEyeRestMode_* field, and the radio
 * button whose Tag equals the mode number is checked. Clicks go the other way: the mode is stored
 * through SetAPI_CMD_* calls, applied to PELRAVEL monitors with SetMonitorModeByIndex, and
 * announced as byte payloads through C_Client.SendData. Sync mode applies one mode to every
 * screen. SendData_Sync reads SyncStyleArray, which CheckSyncStyle builds from SupportStyleList,
 * and every path that records a mode position ends with the same ModifyCurrentMode_SyncData and
 * SetCurrentMode_SyncData pair.
 */
using CS_CommonAPI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Threading;
using System.Windows.Automation;
using System.Text;
using System.Management;

namespace UC_True_Color
{
    /// <summary>
    /// UC_MainEntry.xaml 的互動邏輯
    /// </summary>
    public partial class UC_MainEntry : UserControl
    {
        /// <summary>
        /// Checks the radio button that matches the current mode for one group: "Others",
        /// "GamingOSD", "NB" or "Sync". Any other string does nothing. Each group reads its mode
        /// from a different source, so calling it after changing a DataCenter field is not enough
        /// for GamingOSD, NB or Sync, which reread the monitor or the registry.
        /// </summary>
        public void ModifyUIButton(string Button)
        {
            if (Button == "Others")
            {
                // The Others group only reads the cached DataCenter value. Nothing is queried, and
                // any value without a case falls to the Default button.
                switch (DataCenter.CurEyeRestMode_Others)
                {
                    case Enum_EyeRestMode_Others.EyeRest:
                        Mode_Others_EyeRest.IsChecked = true;
                        break;
                    case Enum_EyeRestMode_Others.Game:
                        Mode_Others_Game.IsChecked = true;
                        break;
                    case Enum_EyeRestMode_Others.Movie:
                        Mode_Others_Movie.IsChecked = true;
                        break;
                    case Enum_EyeRestMode_Others.Customize:
                        Mode_Others_Customize.IsChecked = true;
                        break;
                    default:
                        Mode_Others_Default.IsChecked = true;
                        break;
                }
            }
            else if (Button == "GamingOSD")
            {
                try
                {
                    // The query target is set before GetScarleMode runs. It uses the PELRAVEL
                    // index, while the model name comes from UC_DetectedMonitorList at
                    // CurrentMonitorIndex.
                    sendMonitorCmd.MonitorIndex = CurrentPELRAVELMonitorIndex;
                    // On notebooks the second argument reports whether any detected entry equals
                    // "NB" exactly. This is a whole-entry match, unlike the substring tests on
                    // single entries.
                    if (DataCenter.PlatformInfo.PlatformType == Enum_Platform.Notebook)
                    {
                        if (UC_DetectedMonitorList[CurrentMonitorIndex].IndexOf("_Creator") != -1) RegGamingOSDData = sendMonitorCmd.GetScarleMode(1, UC_DetectedMonitorList.Contains("NB"));
                        else if (UC_DetectedMonitorList[CurrentMonitorIndex].IndexOf("_Summit") != -1) RegGamingOSDData = sendMonitorCmd.GetScarleMode(2, UC_DetectedMonitorList.Contains("NB"));
                        else RegGamingOSDData = sendMonitorCmd.GetScarleMode(3, UC_DetectedMonitorList.Contains("NB"));
                    }
                    else
                    {
                        if (UC_DetectedMonitorList[CurrentMonitorIndex].IndexOf("_Creator") != -1) RegGamingOSDData = sendMonitorCmd.GetScarleMode(1);
                        else if (UC_DetectedMonitorList[CurrentMonitorIndex].IndexOf("_Summit") != -1) RegGamingOSDData = sendMonitorCmd.GetScarleMode(2);
                        else RegGamingOSDData = sendMonitorCmd.GetScarleMode(3);
                    }
                }
                catch (Exception)
                {
                    // Any exception here falls back to mode 0, including a CurrentMonitorIndex
                    // past the end of the list.
                    RegGamingOSDData = 0;
                }
                // A returned -1 is folded into 0 as well.
                if (RegGamingOSDData == -1)
                {
                    RegGamingOSDData = 0;
                }

                // The cast has no range check. An unknown number is stored as it is, and only the
                // button choice below falls back.
                DataCenter.CurEyeRestMode_GamingOSD = (Enum_EyeRestMode_MNT)RegGamingOSDData;
                bool bCheckRegData = false;
                // Each button's Tag holds its mode number, and the first button with an equal Tag
                // wins. For example, mode 3 checks the button tagged "3".
                for (int i = 0; i < ListRadioButton_MNT.Count; i++)
                {
                    if (Convert.ToInt16(ListRadioButton_MNT[i].Tag) == (int)DataCenter.CurEyeRestMode_GamingOSD)
                    {
                        ListRadioButton_MNT[i].IsChecked = true;
                        bCheckRegData = true;
                        break;
                    }
                }
                // With no matching Tag, the first button is checked, so the group always shows a
                // selection. DataCenter still holds the unmatched value.
                if (bCheckRegData == false)
                {
                    ListRadioButton_MNT[0].IsChecked = true;
                }
            }
            else if (Button == "NB")
            {
                // The NB group reads the stored EyeRestMode_NB value from the registry and reuses
                // RegGamingOSDData as scratch.
                RegGamingOSDData = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "EyeRestMode_NB");

                DataCenter.CurEyeRestMode_NB = (Enum_EyeRestMode_NB)RegGamingOSDData;
                // Unlike the other lists, this one has no fallback. If no Tag matches, whichever
                // button was checked before stays checked.
                for (int i = 0; i < ListRadioButton_NB.Count; i++)
                {
                    if (Convert.ToInt16(ListRadioButton_NB[i].Tag) == (int)DataCenter.CurEyeRestMode_NB)
                    {
                        ListRadioButton_NB[i].IsChecked = true;
                        break;
                    }
                }
            }
            else if (Button == "Sync")
            {
                // The Sync group takes its mode from the EyeRestMode_Sync registry value, which
                // SendData_Sync writes through SetAPI_CMD_Set_Data_DWord.
                RegGamingOSDData = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "EyeRestMode_Sync");

                DataCenter.CurEyeRestMode_Sync = (Enum_EyeRestMode_MNT)RegGamingOSDData;
                bool bCheckRegData = false;
                for (int i = 0; i < ListRadioButton_Sync.Count; i++)
                {
                    if (Convert.ToInt16(ListRadioButton_Sync[i].Tag) == (int)DataCenter.CurEyeRestMode_Sync)
                    {
                        ListRadioButton_Sync[i].IsChecked = true;
                        bCheckRegData = true;
                        break;
                    }
                }
                // Same first-button fallback as the GamingOSD group.
                if (bCheckRegData == false)
                {
                    ListRadioButton_Sync[0].IsChecked = true;
                }
            }
        }

        #region AllSync
        /// <summary>
        /// Rebuilds SyncStyleArray as the styles shared by every participating screen, in the order
        /// of the first one. For example, ["Gamer","sRGB","Movie"] followed by ["Movie","Gamer"]
        /// gives ["Gamer","Movie"], because the outer loop walks the current array and keeps each
        /// name the next list also has.
        /// </summary>
        public void CheckSyncStyle()
        {
            SyncStyleArray.Clear();
            List<string> TmpArray = new List<string>();
            bool bFind = false;

            for (int i = 0; i < SupportStyleList.Count; i++)
            {
                // Only PELRAVEL monitors and the laptop panel ("NB") help decide the shared style
                // list. SupportStyleList and UC_DetectedMonitorList are indexed together, so they
                // must have matching order and at least as many detected entries as style lists.
                if (UC_DetectedMonitorList[i].Contains("PELRAVEL") || UC_DetectedMonitorList[i].Contains("NB"))
                {
                    // The first participating screen seeds the list and skips empty entries, so
                    // blanks never take a position.
                    if (SyncStyleArray.Count == 0)
                    {
                        for (int j = 0; j < SupportStyleList[i].Count; j++)
                        {
                            if (SupportStyleList[i][j] != "")
                            {
                                SyncStyleArray.Add(SupportStyleList[i][j]);
                            }
                        }
                    }
                    else
                    {
                        // A fresh list is built for each screen, so SyncStyleArray is replaced
                        // rather than edited while it is being read.
                        TmpArray = new List<string>();
                        for (int j = 0; j < SyncStyleArray.Count; j++)
                            for (int k = 0; k < SupportStyleList[i].Count; k++)
                            {
                                if (SupportStyleList[i][k] == SyncStyleArray[j])
                                {
                                    bFind = true;
                                    TmpArray.Add(SupportStyleList[i][k]);
                                    break;
                                }
                            }
                        // If no style was shared, the earlier list is kept rather than left empty,
                        // so that screen does not narrow the result.
                        if (bFind == true) SyncStyleArray = TmpArray;
                        // The flag is reset so the next screen's match is judged on its own.
                        bFind = false;
                    }
                }
            }
        }

        /// <summary>
        /// Turning sync on loads the stored sync mode from the registry and applies it everywhere.
        /// It then refreshes the Sync buttons and marks every screen as synced.
        /// </summary>
        private void AllSync_Checked(object sender, RoutedEventArgs e)
        {
            RegSyncData = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "EyeRestMode_Sync");
            DataCenter.CurEyeRestMode_Sync = (Enum_EyeRestMode_MNT)RegSyncData;

            SendData_Sync(DataCenter.CurEyeRestMode_Sync);
            // The button refresh is repeated after Modify_ListRadioButton_Sync runs.
            ModifyUIButton("Sync");

            // Turning sync on disables the toggle so it cannot be clicked off directly.
            // AllSync_Unchecked turns it back on.
            AllSync.IsEnabled = false;
            Modify_AllTypeCollapsed();
            AllSync_Checked(true);

            Modify_ListRadioButton_Sync();
            ModifyUIButton("Sync");
        }

        /// <summary>
        /// Turning sync off re-enables the toggle. bOthersChecked acts as a one-shot flag: when it
        /// is set, it is cleared and sync is switched straight back on instead of being released.
        /// </summary>
        private void AllSync_Unchecked(object sender, RoutedEventArgs e)
        {
            AllSync.IsEnabled = true;
            if (bOthersChecked == true)
            {
                bOthersChecked = false;
                AllSync.IsChecked = true;
                AllSync_Checked(true);
            }
            else
            {
                AllSync_Checked(false);
            }
        }

        /// <summary>
        /// Shared by the Checked and Unchecked handlers. With true, it records the sync monitor
        /// index, pushes the current sync mode to every PELRAVEL monitor, updates the screen
        /// buttons and sends "CurrentMonitor,0". With false, it only updates the screen buttons.
        /// </summary>
        private void AllSync_Checked(bool check)
        {
            //--------------------------------------- Set All Sync Mode ---------------------------------------
            if (check == true)
            {
                SetAPI_CMD_Set_Data_DWord("MonitorIndex_UC;99");

                for (int i = 0; i < UC_DetectedMonitorList.Count; i++)
                {
                    // Entry 0 is skipped when it is exactly "NB". Other entries are handled only
                    // if they contain "PELRAVEL".
                    if (!(UC_DetectedMonitorList[0] == "NB" && i == 0))
                    {
                        if (UC_DetectedMonitorList[i].Contains("PELRAVEL"))
                        {
                            int TmpIndex = 0;
                            // The PELRAVEL monitor index follows '#'. For example, "X_Creator#2"
                            // gives 2. With no '#' it falls back to 0. A non-numeric suffix
                            // throws.
                            if (UC_DetectedMonitorList[i].IndexOf("#") != -1)
                                TmpIndex = Convert.ToUInt16(UC_DetectedMonitorList[i].Split('#')[1]);

                            var nTimeCount = 0;
                            // Waits while isBusy is set, for at most 150 polls of 20 ms, about 3
                            // seconds. After that the command is sent anyway. The post-increment
                            // stops the loop once the count reaches 150.
                            while ( isBusy == true && nTimeCount++ < 150)
                            {
                                Thread.Sleep(20);
                            }
                            

                            // The model family picks the command variant: 1 for _Creator, 2 for
                            // _Summit, 3 for any other PELRAVEL model. The same mapping is used
                            // everywhere the mode is read or set.
                            if (UC_DetectedMonitorList[i].IndexOf("_Creator") != -1)
                                SetMonitorModeByIndex(TmpIndex, Convert.ToInt16(DataCenter.CurEyeRestMode_Sync), 1);
                            else if (UC_DetectedMonitorList[i].IndexOf("_Summit") != -1)
                                SetMonitorModeByIndex(TmpIndex, Convert.ToInt16(DataCenter.CurEyeRestMode_Sync), 2);
                            else
                                SetMonitorModeByIndex(TmpIndex, Convert.ToInt16(DataCenter.CurEyeRestMode_Sync), 3);
                        }
                    }
                }
            }
            //--------------------------------------- Set All Sync Mode ---------------------------------------


            for (int i = 0; i < this.StackButtonArray.Length; i++)
            {
                // Slots in StackButtonArray can be null, so only filled slots are touched.
                if (this.StackButtonArray[i] != null)
                {
                    // Every screen button is unchecked so no single screen looks selected.
                    // SyncCheck mirrors the sync state on each one.
                    StackButtonArray[i].stack_button.IsChecked = false;
                    StackButtonArray[i].SyncCheck.IsChecked = check;
                }
            }

            if (check == true)
            {
                // The command arrays keep element 0 as it was, and the UTF-8 text is copied in
                // from index 1. Array.Resize keeps the leading bytes. "CurrentMonitor,0" is 16
                // bytes, so the array grows to 17.
                JSON_Bytes = Encoding.UTF8.GetBytes("CurrentMonitor,0");
                Array.Resize(ref DataCenter.CMD_Mode_SyncData_DWord, 1 + JSON_Bytes.Length);
                Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Mode_SyncData_DWord, 1, JSON_Bytes.Length);
                C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Mode_SyncData_DWord);
            }
        }
        #endregion

        #region MNT EyeRest

        /// <summary>
        /// Handles a Sync button click. The Tag gives the mode, SendData_Sync applies it, then
        /// every monitor in the registry list is reported with that mode. For example, "A#1,B#2"
        /// with mode 5 sends "A#1,5;B#2,5".
        /// </summary>
        private void RadioButton_EyeRestMode_Sync_MNT_Click(object sender, RoutedEventArgs e)
        {
            // Convert.ToUInt16 throws if the Tag is not a whole number from 0 to 65535.
            int result = Convert.ToUInt16((sender as RadioButton).Tag);
            DataCenter.CurEyeRestMode_Sync = (Enum_EyeRestMode_MNT)result;

            SendData_Sync(DataCenter.CurEyeRestMode_Sync);
            // The report uses the comma-separated DetectedMonitorList registry value, not
            // UC_DetectedMonitorList, so its entries and order come from the registry.
            string[] arValue = C_Registry.GetKeyValue("Component\\True Color\\Data", "DetectedMonitorList").Split(',');
            string sWrite = "";
            for (int i = 0; i < arValue.Length; i++)
            {
                if (sWrite == "")
                    sWrite = sWrite + arValue[i] + "," + result;
                else
                    sWrite = sWrite + ";" + arValue[i] + "," + result;
            }

            JSON_Bytes = System.Text.Encoding.UTF8.GetBytes(sWrite);
            Array.Resize(ref DataCenter.CMD_Send_TrueColorSyncValue, 1 + JSON_Bytes.Length);
            Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Send_TrueColorSyncValue, 1, JSON_Bytes.Length);
            C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Send_TrueColorSyncValue);
        }

        /// <summary>
        /// Applies one mode to every screen. It stores it, sends it to each PELRAVEL monitor, maps
        /// it to the laptop colour theme, then reports the sync position.
        /// </summary>
        private void SendData_Sync(Enum_EyeRestMode_MNT Mode)
        {
            // The sync mode is stored before any monitor is changed, so ModifyUIButton("Sync") and
            // AllSync_Checked later read this value from the registry.
            SetAPI_CMD_Set_Data_DWord("EyeRestMode_Sync;" + Convert.ToInt16(Mode).ToString());

            //--------------------------------------- Set All Sync Mode ---------------------------------------
            for (int i = 0; i < UC_DetectedMonitorList.Count; i++)
            {
                // Same rules as in AllSync_Checked(bool): a leading "NB" entry is skipped, the
                // index comes from after '#', there is a wait of up to about 3 seconds on isBusy,
                // and the command variant is picked by model family.
                if (!(UC_DetectedMonitorList[0] == "NB" && i == 0))
                {
                    if (UC_DetectedMonitorList[i].Contains("PELRAVEL"))
                    {
                        int TmpIndex = 0;
                        if (UC_DetectedMonitorList[i].IndexOf("#") != -1)
                            TmpIndex = Convert.ToUInt16(UC_DetectedMonitorList[i].Split('#')[1]);

                        var nTimeCount = 0;
                        while (isBusy == true && nTimeCount++ < 150)
                        {
                            Thread.Sleep(20);
                        }

                        if (UC_DetectedMonitorList[i].IndexOf("_Creator") != -1)
                            SetMonitorModeByIndex(TmpIndex, Convert.ToInt16(Mode), 1);
                        else if (UC_DetectedMonitorList[i].IndexOf("_Summit") != -1)
                            SetMonitorModeByIndex(TmpIndex, Convert.ToInt16(Mode), 2);
                        else
                            SetMonitorModeByIndex(TmpIndex, Convert.ToInt16(Mode), 3);
                    }
                }
            }
            //--------------------------------------- Set All Sync Mode ---------------------------------------


            //----------------------------------- Set All Sync NB Mode ----------------------------------------
            for (int i = 0; i < UC_DetectedMonitorList.Count; i++)
            {
                // Every entry containing "NB" gets the laptop colour theme with the same name as
                // the mode. Modes without a case here leave the laptop theme unchanged. MNT
                // DisplayP3 maps to NB DisplayP3, not to DCIP3.
                if (UC_DetectedMonitorList[i].Contains("NB"))
                {
                    switch (Mode)
                    {
                        case Enum_EyeRestMode_MNT.Gamer:
                            SetColorThemeValue(Convert.ToInt16(Enum_EyeRestMode_NB.Gamer));
                            break;
                        case Enum_EyeRestMode_MNT.AntiBlue:
                            SetColorThemeValue(Convert.ToInt16(Enum_EyeRestMode_NB.AntiBlue));
                            break;
                        case Enum_EyeRestMode_MNT.sRGB:
                            SetColorThemeValue(Convert.ToInt16(Enum_EyeRestMode_NB.sRGB));
                            break;
                        case Enum_EyeRestMode_MNT.AdobeRGB:
                            SetColorThemeValue(Convert.ToInt16(Enum_EyeRestMode_NB.AdobeRGB));
                            break;
                        case Enum_EyeRestMode_MNT.DisplayP3:
                            SetColorThemeValue(Convert.ToInt16(Enum_EyeRestMode_NB.DisplayP3));
                            break;
                        case Enum_EyeRestMode_MNT.Office:
                            SetColorThemeValue(Convert.ToInt16(Enum_EyeRestMode_NB.Office));
                            break;
                        case Enum_EyeRestMode_MNT.Movie:
                            SetColorThemeValue(Convert.ToInt16(Enum_EyeRestMode_NB.Movie));
                            break;
                    }
                }
            }
            //----------------------------------- Set All Sync NB Mode ----------------------------------------

            //---------------- Send OverWolf CurrentMode ----------------
            for (int i = 0; i < SyncStyleArray.Count; i++)
            {
                if (SyncStyleArray[i] == Mode.ToString())
                    List_OverWolf_CurrentMode[0] = i + 1;
            }

            // The slot list is folded by ModifyCurrentMode_SyncData before OverWolf_CurrentMode is
            // sent. Every slot update in this file follows this order.
            ModifyCurrentMode_SyncData();
            SetCurrentMode_SyncData(OverWolf_CurrentMode);
           
            // The laptop mode description is hidden while sync is applied. LoadNBTrueColorValues
            // fills in these fields.
            ModeTitle.Visibility = Visibility.Collapsed;
            ModeContent.Visibility = Visibility.Collapsed;


            //------------------------------------------------------------
        }
        #endregion

        #region Gaming EyeRest

        /// <summary>
        /// Builds SupportGamingOSDList from the detected monitors whose name before '#' is a model
        /// listed in TrueColor_GamingOSD.dat, with no duplicates. For example, detected
        /// "M_Creator#1,M_Creator#1,NB" with model "M_Creator" gives ["M_Creator#1"].
        /// </summary>
        public void LoadGamingOSDData()
        {
            // Both lists are cleared first, so a failure below leaves them empty or partly filled,
            // never stale.
            SupportGamingOSDList.Clear();
            SupportGamingOSDList_temp.Clear();

            try
            {
                string InputContent = C_File.GetFileContent(DataCenter.PlatformInfo.Path_Data + "\\TrueColor_GamingOSD.dat");
                // Empty file content leaves List_GamingOSDInfo as it was. If it was never set, the
                // loop throws and the catch below ends the load.
                if (InputContent != "") 
                    List_GamingOSDInfo = EX_JSON.JSONDeSerializer<GamingOSDInfo>(InputContent);

                lock (SupportGamingOSDList_temp)
                {
                    for (int i = 0; i < List_GamingOSDInfo.Model.Count; i++)
                    {
                        if (List_GamingOSDInfo.Model[i].Name != "")
                            SupportGamingOSDList_temp.Add(List_GamingOSDInfo.Model[i].Name);
                    }

                    // The detected list is read here through an absolute key path with
                    // GetExternKeyValue, not through the component-relative path used elsewhere.
                    List<string> MNTSupportList = new List<string>((C_Registry.GetExternKeyValue("SOFTWARE\\WOW6432Node\\PELRAVEL\\PELRAVEL Center\\Component\\True Color\\Data", "DetectedMonitorList")).Split(','));
                    for (int i = 0; i < MNTSupportList.Count; i++)
                    {
                        for (int j = 0; j < SupportGamingOSDList_temp.Count; j++)
                        {
                            if (MNTSupportList[i].Split('#')[0] == SupportGamingOSDList_temp[j])
                            {
                                if (SupportGamingOSDList.Count == 0)
                                    SupportGamingOSDList.Add(MNTSupportList[i]);
                                else
                                {
                                    // An entry is appended only when the scan reaches the last
                                    // item without finding it, which keeps SupportGamingOSDList
                                    // free of repeats.
                                    for (int k = 0; k < SupportGamingOSDList.Count; k++)
                                        if (MNTSupportList[i] == SupportGamingOSDList[k])
                                            break;
                                        else if (k == SupportGamingOSDList.Count - 1)
                                            { SupportGamingOSDList.Add(MNTSupportList[i]); break; }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only written to the console. Callers get whatever the lists held at
                // the moment of failure.
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Handles a mode click for the selected monitor. The button is disabled while the mode is
        /// stored, logged and sent to the hardware. The new mode is then reported for this monitor,
        /// and PELRAVEL monitors also get a temporary per-model record.
        /// </summary>
        private void RadioButton_EyeRestMode_MNT_Click(object sender, RoutedEventArgs e)
        {
            (sender as RadioButton).IsEnabled = false;
            var aRadioButton = sender as RadioButton;
            int Mode = Convert.ToUInt16((sender as RadioButton).Tag);
            DataCenter.CurEyeRestMode_GamingOSD = (Enum_EyeRestMode_MNT)Mode;
            // The action name uses the enum name, for example "True Color_MNT_Gamer". A number
            // with no defined name appears as digits.
            Send_ActionData("True Color_MNT_" + (Enum_EyeRestMode_MNT)Mode);

            // The true argument also saves the per-model registry value and the screen's slot
            // position.
            SendData_GamingOSD(DataCenter.CurEyeRestMode_GamingOSD, CurrentMonitorIndex, true);
            // The model name comes from CurrentMonitorIndex, while the hardware is addressed by
            // CurrentPELRAVELMonitorIndex. Both have to point at the same screen.
            if (UC_DetectedMonitorList[CurrentMonitorIndex].Contains("_Creator"))
                SetMonitorModeByIndex(CurrentPELRAVELMonitorIndex, Mode, 1);
            else if (UC_DetectedMonitorList[CurrentMonitorIndex].Contains("_Summit"))
                SetMonitorModeByIndex(CurrentPELRAVELMonitorIndex, Mode, 2);
            else
                SetMonitorModeByIndex(CurrentPELRAVELMonitorIndex, Mode, 3);
            aRadioButton.IsEnabled = true;

            string[] arValue = C_Registry.GetKeyValue("Component\\True Color\\Data", "DetectedMonitorList").Split(',');
            // With a single registry entry, that entry is reported whatever its '#' number is.
            // With several entries, only those containing "#" plus the current PELRAVEL index are
            // sent.
            for (int i = 0; i < arValue.Length; i++)
            {
                if (arValue.Length == 1)
                {
                    JSON_Bytes = System.Text.Encoding.UTF8.GetBytes(arValue[0] + "," + Mode);
                    Array.Resize(ref DataCenter.CMD_Send_TrueColorSyncValue, 1 + JSON_Bytes.Length);
                    Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Send_TrueColorSyncValue, 1, JSON_Bytes.Length);
                    C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Send_TrueColorSyncValue);
                }
                else
                {
                    if (arValue[i].Contains("#" + CurrentPELRAVELMonitorIndex))
                    {
                        JSON_Bytes = System.Text.Encoding.UTF8.GetBytes(arValue[i] + "," + Mode);
                        Array.Resize(ref DataCenter.CMD_Send_TrueColorSyncValue, 1 + JSON_Bytes.Length);
                        Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Send_TrueColorSyncValue, 1, JSON_Bytes.Length);
                        C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Send_TrueColorSyncValue);
                    }
                }
            }

            // PELRAVEL monitors also get a temporary per-model mode record,
            // "Temp_EyeRestMode_<name>;<mode>".
            if(UC_DetectedMonitorList[CurrentMonitorIndex].Contains("PELRAVEL"))
            {
                JSON_Bytes = System.Text.Encoding.UTF8.GetBytes(String.Format("Temp_EyeRestMode_{0};{1}", UC_DetectedMonitorList[CurrentMonitorIndex], Mode));
                Array.Resize(ref DataCenter.CMD_Set_Temp_Monitor_Mode, 1 + JSON_Bytes.Length);
                Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Set_Temp_Monitor_Mode, 1, JSON_Bytes.Length);
                C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Set_Temp_Monitor_Mode);
            }
        }

        /// <summary>
        /// Same as the click handler, but for a given screen index. The PELRAVEL monitor index is
        /// the number after '#' in that screen's name.
        /// </summary>
        private void RadioButton_EyeRestMode_MNT_Click_GameMode(object sender, int Index)
        {
            // The '#' suffix is required here. An entry without one makes Split('#')[1] throw
            // before anything is changed.
            int PELRAVELMonitorIndex = Convert.ToInt32(UC_DetectedMonitorList[Index].Split('#')[1]);
            (sender as RadioButton).IsEnabled = false;
            var aRadioButton = sender as RadioButton;
            int Mode = Convert.ToUInt16((sender as RadioButton).Tag);
            DataCenter.CurEyeRestMode_GamingOSD = (Enum_EyeRestMode_MNT)Mode;
            // The mode is stored and its slot is recorded for the screen at Index, not for
            // CurrentMonitorIndex.
            SendData_GamingOSD(DataCenter.CurEyeRestMode_GamingOSD, Index, true);
            if (UC_DetectedMonitorList[Index].Contains("_Creator"))
                SetMonitorModeByIndex(PELRAVELMonitorIndex, Mode, 1);
            else if (UC_DetectedMonitorList[Index].Contains("_Summit"))
                SetMonitorModeByIndex(PELRAVELMonitorIndex, Mode, 2);
            else
                SetMonitorModeByIndex(PELRAVELMonitorIndex, Mode, 3);
            aRadioButton.IsEnabled = true;

            // The report follows the same single-entry and "#index" rules as the click handler
            // above, but no temporary per-model record is sent.
            string[] arValue = C_Registry.GetKeyValue("Component\\True Color\\Data", "DetectedMonitorList").Split(',');
            for (int i = 0; i < arValue.Length; i++)
            {
                if (arValue.Length == 1)
                {
                    JSON_Bytes = System.Text.Encoding.UTF8.GetBytes(arValue[0] + "," + Mode);
                    Array.Resize(ref DataCenter.CMD_Send_TrueColorSyncValue, 1 + JSON_Bytes.Length);
                    Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Send_TrueColorSyncValue, 1, JSON_Bytes.Length);
                    C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Send_TrueColorSyncValue);
                }
                else
                {
                    if (arValue[i].Contains("#" + PELRAVELMonitorIndex))
                    {
                        JSON_Bytes = System.Text.Encoding.UTF8.GetBytes(arValue[i] + "," + Mode);
                        Array.Resize(ref DataCenter.CMD_Send_TrueColorSyncValue, 1 + JSON_Bytes.Length);
                        Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Send_TrueColorSyncValue, 1, JSON_Bytes.Length);
                        C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Send_TrueColorSyncValue);
                    }
                }
            }
        }

        /// <summary>
        /// Sends "name,mode" for one PELRAVEL screen. When bSaveSyncData is set, it also stores
        /// "EyeRestMode_&lt;name&gt;;&lt;mode&gt;" and records the mode's position in that screen's
        /// slot. Screens that are not PELRAVEL are ignored, and every exception is swallowed.
        /// </summary>
        private void SendData_GamingOSD(Enum_EyeRestMode_MNT Mode, int Index, bool bSaveSyncData)
        {
            try
            {
                // An Index past the end of the list returns quietly instead of throwing.
                if (Index >= UC_DetectedMonitorList.Count) return;
                if (UC_DetectedMonitorList[Index].Contains("PELRAVEL"))
                {
                    SetAPI_CMD_Mode_GamingOSDData(UC_DetectedMonitorList[Index] + "," + Convert.ToInt16(Mode).ToString());
                    if (bSaveSyncData)
                    {
                        // The stored value is keyed by the full detected name, including any "#n",
                        // so two monitors of the same model keep separate values.
                        SetAPI_CMD_Set_Data_DWord("EyeRestMode_" + UC_DetectedMonitorList[Index] + ";" + Convert.ToInt16(Mode).ToString());

                        //--------------------------------
                        for (int i = 0; i < SupportStyleList[Index].Count; i++)
                        {
                            // Per-screen modes go into slot Index + 1, because slot 0 is reserved
                            // for the sync mode. The value is the one-based position of the mode
                            // in that screen's SupportStyleList list.
                            if (SupportStyleList[Index][i] == Mode.ToString())
                                List_OverWolf_CurrentMode[Index + 1] = i + 1;
                        }
                        ModifyCurrentMode_SyncData();
                        SetCurrentMode_SyncData(OverWolf_CurrentMode);
                        //--------------------------------
                    }
                }
            }
            catch{ }
        }
        #endregion

        #region NB EyeRest

        /// <summary>
        /// Runs when the laptop colour setting changes. It returns if the True Color data key is
        /// missing or bCurrentModeChange is false. When bSelfSetNBStyle is set, the event only
        /// clears that flag, so one set flag absorbs exactly one event.
        /// </summary>
        internal void NBTrueColor_EventWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            if (C_Registry.IsKeyExist("Component\\True Color\\Data") != true)
                return;

            if (bCurrentModeChange == false)
                return;

            if (bSelfSetNBStyle == false)
            {
                // The new laptop mode is loaded before sync is examined, so the NB buttons and
                // DataCenter.CurEyeRestMode_NB are already current below.
                LoadNBTrueColorValues();
                // Control changes are marshalled to the UI thread, since this handler is not
                // required to run there.
                this.Dispatcher.Invoke(() =>
                {
                    if (AllSync.IsChecked == true)
                    {
                        // The last non-null screen button whose Tag contains "NB" becomes
                        // CurrentMonitorIndex. If none matches, the index keeps its old value.
                        for (int i = 0; i < StackButtonArray.Length; i++)
                        {
                            if (StackButtonArray[i] != null && StackButtonArray[i].stack_button.Tag.ToString().Contains("NB"))
                                CurrentMonitorIndex = i;
                        }
                        Modify_AllTypeCollapsed();
                        // bOthersChecked is cleared before unchecking, because AllSync_Unchecked
                        // turns sync back on when that flag is set.
                        bOthersChecked = false;
                        AllSync.IsChecked = false;

                        Modify_ListRadioButton_NB();
                        ModifyUIButton("NB");

                        // The laptop screen's button is checked so the view switches from sync to
                        // that screen.
                        StackButtonArray[CurrentMonitorIndex].stack_button.IsChecked = true;
                    }
                });

                //--------------------------------
                for (int i = 0; i < UC_DetectedMonitorList.Count; i++)
                {
                    // Each "NB" screen's slot (i + 1) gets the one-based position of the laptop
                    // mode in its style list, matched by enum name.
                    if (UC_DetectedMonitorList[i].Contains("NB"))
                    {
                        for (int j = 0; j < SupportStyleList[i].Count; j++)
                        {
                            if (SupportStyleList[i][j] == DataCenter.CurEyeRestMode_NB.ToString())
                            {
                                List_OverWolf_CurrentMode[i + 1] = j + 1;
                            }
                        }
                    }
                }
                ModifyCurrentMode_SyncData();
                SetCurrentMode_SyncData(OverWolf_CurrentMode);
                //--------------------------------
            }
            else
                bSelfSetNBStyle = false;
        }

        /// <summary>
        /// Records whether True Color and its version are present, then loads the laptop mode table
        /// from TrueColor_NB.dat. Empty content leaves List_NBInfo as it was.
        /// </summary>
        private void LoadNBData()
        {
            bExistsTrueColor = ExistsTrueColor();
            bExistsTrueColorVersion = ExistsTrueColorVersion();

            string InputContent = C_File.GetFileContent(DataCenter.PlatformInfo.Path_Data + "\\TrueColor_NB.dat");
            if (InputContent != "") 
                List_NBInfo = EX_JSON.JSONDeSerializer<NBInfo>(InputContent);
        }

        /// <summary>
        /// Reads the laptop colour space, checks the matching NB button and shows the localized
        /// title and description for the mode. It then stores the mode both as a number and by
        /// name. Everything runs on the UI thread.
        /// </summary>
        internal void LoadNBTrueColorValues()
        {
            this.Dispatcher.Invoke(() =>
            {
                // Registry.GetValue returns null for a missing key and the default 0 for a missing
                // value. Convert.ToInt16 turns both into 0.
                RegNBData = Convert.ToInt16(Microsoft.Win32.Registry.GetValue(TrueColorPath, "CurrentColorSpace", 0));
                
                DataCenter.CurEyeRestMode_NB = (Enum_EyeRestMode_NB)RegNBData;

                // As in ModifyUIButton, the NB list has no fallback when no Tag matches.
                for (int i = 0; i < ListRadioButton_NB.Count; i++)
                {
                    if (Convert.ToInt16(ListRadioButton_NB[i].Tag) == (int)DataCenter.CurEyeRestMode_NB)
                    {
                        ListRadioButton_NB[i].IsChecked = true;
                        break;
                    }
                }
                
                try
                {
                    // Finds the merged language dictionary by its pack path. If none is found, the
                    // lookups below throw and the catch leaves the texts unchanged.
                    ResourceDictionary languageDictionary = Application.Current.Resources.MergedDictionaries.Where(x => x.Source.OriginalString.Contains("pack://application:,,,/UC_True Color;Component/MultiLang/")).FirstOrDefault();

                    // Each case sets the visible text and the automation name from the same pair
                    // of resource keys. Modes without a case keep the previous title and
                    // description.
                    switch (Convert.ToInt32(DataCenter.CurEyeRestMode_NB))
                    {
                        case (int)Enum_EyeRestMode_NB.sRGB:
                            ModeTitle.Text = languageDictionary["T_TC_Eyerest_NB_sRGB"].ToString();
                            ModeContent.Text = languageDictionary["sRGB_Content"].ToString();
                            ModeTitle.SetValue(AutomationProperties.NameProperty, languageDictionary["T_TC_Eyerest_NB_sRGB"]);
                            ModeContent.SetValue(AutomationProperties.NameProperty, languageDictionary["sRGB_Content"]);
                            break;
                        case (int)Enum_EyeRestMode_NB.Customize:
                            ModeTitle.Text = languageDictionary["T_TC_Eyerest_NB_Customize"].ToString();
                            ModeContent.Text = languageDictionary["Customize_Content"].ToString();
                            ModeTitle.SetValue(AutomationProperties.NameProperty, languageDictionary["T_TC_Eyerest_NB_Customize"]);
                            ModeContent.SetValue(AutomationProperties.NameProperty, languageDictionary["Customize_Content"]);
                            break;
                        case (int)Enum_EyeRestMode_NB.Gamer:
                            ModeTitle.Text = languageDictionary["T_TC_Eyerest_NB_Gamer"].ToString();
                            ModeContent.Text = languageDictionary["Gamer_Content"].ToString();
                            ModeTitle.SetValue(AutomationProperties.NameProperty, languageDictionary["T_TC_Eyerest_NB_Gamer"]);
                            ModeContent.SetValue(AutomationProperties.NameProperty, languageDictionary["Gamer_Content"]);
                            break;
                        case (int)Enum_EyeRestMode_NB.Movie:
                            ModeTitle.Text = languageDictionary["T_TC_Eyerest_NB_Movie"].ToString();
                            ModeContent.Text = languageDictionary["Movie_Content"].ToString();
                            ModeTitle.SetValue(AutomationProperties.NameProperty, languageDictionary["T_TC_Eyerest_NB_Movie"]);
                            ModeContent.SetValue(AutomationProperties.NameProperty, languageDictionary["Movie_Content"]);
                            break;
                        case (int)Enum_EyeRestMode_NB.AntiBlue:
                            ModeTitle.Text = languageDictionary["T_TC_Eyerest_NB_AntiBlue"].ToString();
                            ModeContent.Text = languageDictionary["Anti-blue_Content"].ToString();
                            ModeTitle.SetValue(AutomationProperties.NameProperty, languageDictionary["T_TC_Eyerest_NB_AntiBlue"]);
                            ModeContent.SetValue(AutomationProperties.NameProperty, languageDictionary["Anti-blue_Content"]);
                            break;
                        case (int)Enum_EyeRestMode_NB.Office:
                            ModeTitle.Text = languageDictionary["T_TC_Eyerest_NB_Office"].ToString();
                            ModeContent.Text = languageDictionary["Office_Content"].ToString();
                            ModeTitle.SetValue(AutomationProperties.NameProperty, languageDictionary["T_TC_Eyerest_NB_Office"]);
                            ModeContent.SetValue(AutomationProperties.NameProperty, languageDictionary["Office_Content"]);
                            break;
                        case (int)Enum_EyeRestMode_NB.AdobeRGB:
                            ModeTitle.Text = languageDictionary["T_TC_Eyerest_NB_AdobeRGB"].ToString();
                            ModeContent.Text = languageDictionary["AdobeRGB_Content"].ToString();
                            ModeTitle.SetValue(AutomationProperties.NameProperty, languageDictionary["T_TC_Eyerest_NB_AdobeRGB"]);
                            ModeContent.SetValue(AutomationProperties.NameProperty, languageDictionary["AdobeRGB_Content"]);
                            break;
                        case (int)Enum_EyeRestMode_NB.DCIP3:
                            ModeTitle.Text = languageDictionary["T_TC_Eyerest_NB_DCIP3"].ToString();
                            ModeContent.Text = languageDictionary["DCI-P3_Content"].ToString();
                            ModeTitle.SetValue(AutomationProperties.NameProperty, languageDictionary["T_TC_Eyerest_NB_DCIP3"]);
                            ModeContent.SetValue(AutomationProperties.NameProperty, languageDictionary["DCI-P3_Content"]);
                            break;
                        case (int)Enum_EyeRestMode_NB.DisplayP3:
                            ModeTitle.Text = languageDictionary["T_TC_Eyerest_NB_DisplayP3"].ToString();
                            ModeContent.Text = languageDictionary["Display P3_Content"].ToString();
                            ModeTitle.SetValue(AutomationProperties.NameProperty, languageDictionary["T_TC_Eyerest_NB_DisplayP3"]);
                            ModeContent.SetValue(AutomationProperties.NameProperty, languageDictionary["Display P3_Content"]);
                            break;
                    }
                }
                catch (Exception) { }

                // The mode is stored twice: as a number through the DWord setter, for example
                // "EyeRestMode_NB;3", and as the enum name through SetAPI_CMD_Set_Data, for
                // example "Mode_NB;sRGB".
                SetAPI_CMD_Set_Data_DWord("EyeRestMode_NB;" + Convert.ToInt16(DataCenter.CurEyeRestMode_NB).ToString());
                SetAPI_CMD_Set_Data("Mode_NB;" + DataCenter.CurEyeRestMode_NB);
            });
        }
        #endregion
    }
}
