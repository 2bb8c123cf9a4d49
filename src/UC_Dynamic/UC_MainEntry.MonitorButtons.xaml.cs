/*
 * Builds the row of per-monitor selector buttons in the main entry control, and reads and
 * re-applies colour modes whenever the selection changes. InitialFunctionStackBtnArray creates one
 * button per detected entry, tags it "position|entry name" and records which positions hold
 * PELRAVEL or NB entries. ChangeZone lays a button array into SYNCZone and, unless all-sync is on,
 * refreshes the modes for CurrentMonitorIndex. stack_button_Click parses the pressed button's tag,
 * stores the selection, reads each PELRAVEL monitor's mode, sends the collected modes back,
 * switches the visible panel and announces the current monitor. Entries are sorted by substring
 * into PELRAVEL (device number after '#'), NB and others, and all three methods share
 * StackButtonArray, UC_DetectedMonitorList, CurrentMonitorIndex, RegGamingOSDData, RegNBData and
 * AllSync.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using System.ComponentModel;
using System.Xml.XPath;
using System.Drawing;
using Microsoft.Win32;
using MonitorControlLibrary;
using CS_CommonAPI;
using GamingMonitor;

namespace UC_True_Color
{
    /// <summary>
    /// UC_MainEntry.xaml 的互動邏輯
    /// </summary>


    public partial class UC_MainEntry : UserControl
    {
        /// <summary>
        /// Does nothing while no monitor is detected. The loop runs over StackButtonArray's length
        /// but takes its buttons from NewButtonArray, and it skips null slots and buttons whose
        /// ButtonStyle is empty.
        /// </summary>
        public void ChangeZone(UserControl_SyncBTN[] NewButtonArray)
        {
            if (this.UC_DetectedMonitorList.Count > 0)
            {
                // The panel is emptied first so the same button instances can be added again,
                // because WPF rejects an element that is already a child of the panel.
                SYNCZone.Children.Clear();
                for (int i = 0; i < StackButtonArray.Length; i++)
                {
                    if (NewButtonArray[i] != null && NewButtonArray[i].ButtonStyle != "")
                    {
                        NewButtonArray[i].Height = 78;
                        NewButtonArray[i].Width = 127;
                        NewButtonArray[i].VerticalAlignment = VerticalAlignment.Bottom;
                        // With only one detected monitor the buttons are still added to the panel
                        // but collapsed, so no selector row shows.
                        NewButtonArray[i].Visibility = this.UC_DetectedMonitorList.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
                        SYNCZone.Children.Add(NewButtonArray[i]);
                        // Every button from the fourth on shifts SYNCZone and AllSync 120 further
                        // left, and any earlier button resets both margins to their base values.
                        // With five buttons, SYNCZone's left margin goes 80, 80, 80, -40, -160 and
                        // AllSync's goes 0, 0, 0, -120, -240.
                        if (i >= 3)
                        {
                            SYNCZone.Margin = new Thickness(SYNCZone.Margin.Left - 120, SYNCZone.Margin.Top, SYNCZone.Margin.Right, SYNCZone.Margin.Bottom);
                            AllSync.Margin = new Thickness(AllSync.Margin.Left - 120, AllSync.Margin.Top, AllSync.Margin.Right, AllSync.Margin.Bottom);
                        }
                        else
                        {
                            SYNCZone.Margin = new Thickness(80, 0, 0, -60);
                            AllSync.Margin = new Thickness(0, 0, 0, -80);
                        }
                    }
                }
                // The AllSync toggle is shown only while DataCenter.MainEntry.bShowSync is set.
                if (DataCenter.MainEntry.bShowSync)
                {
                    AllSync.Visibility = Visibility.Visible;
                }
                else
                {
                    AllSync.Visibility = Visibility.Collapsed;
                }
                // && binds tighter than ||, so the test reads (unchecked and visible) or
                // collapsed. Modes are refreshed unless AllSync is visible and its IsChecked is
                // true or null.
                if (AllSync.IsChecked == false && AllSync.Visibility == Visibility.Visible || AllSync.Visibility == Visibility.Collapsed)
                {
                    // All type panels are hidden first, and each branch below then shows its own
                    // panel.
                    Modify_AllTypeCollapsed();
                    // An index past the last entry goes back to 0, and so does a negative one,
                    // before it is used to index the list.
                    if (CurrentMonitorIndex >= this.UC_DetectedMonitorList.Count && this.UC_DetectedMonitorList.Count > 0)
                        CurrentMonitorIndex = 0;
                    if (CurrentMonitorIndex < 0)
                        CurrentMonitorIndex = 0;

                    //开启monitor的mode
                    if (this.UC_DetectedMonitorList[CurrentMonitorIndex].Contains("PELRAVEL"))
                    {
                        // Collects "entry,mode" pairs joined by ';'. For entries E1 read as 3 and
                        // E2 read as 0 the result is "E1,3;E2,0", which is passed to
                        // SetAPI_CMD_Mode_GamingOSDData as one string.
                        var ModeData = "";
                        monitorUnit.GetMonitorModelList();

                        //集体选择，這段不管是否為Scarlet都適用。
                        for (int i = 0; i < this.UC_DetectedMonitorList.Count; i++)
                        {
                            // Each NB entry re-sends the NB mode stored under the registry key
                            // EyeRestMode_NB. A value of -1 is cast unchanged here, because only
                            // the NB branch below has a fallback.
                            if (this.UC_DetectedMonitorList[i].Contains("NB"))
                            {
                                RegNBData = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "EyeRestMode_NB");
                                DataCenter.CurEyeRestMode_NB = (Enum_EyeRestMode_NB)RegNBData;
                                SendData_NB(DataCenter.CurEyeRestMode_NB, "NB", true);
                            }
                            else if (this.UC_DetectedMonitorList[i].Contains("PELRAVEL"))
                            {
                                try
                                {
                                    // The device number is the text after the first '#'. If there
                                    // is no '#', or the text is not numeric, the conversion throws
                                    // and the catch below records mode 0 for this entry.
                                    sendMonitorCmd.MonitorIndex = Convert.ToInt16(this.UC_DetectedMonitorList[i].Split('#')[1]);
                                    // UC_DetectedMonitorList.Contains("NB") is a collection
                                    // lookup, so it is true only for an element equal to "NB",
                                    // unlike the substring tests on single entries. The selector
                                    // passed is 1 for "_Creator", 2 for "_Summit" and 3 otherwise,
                                    // and "_Creator" wins when an entry has both.
                                    if (DataCenter.PlatformInfo.PlatformType == Enum_Platform.IntelPLS)
                                    {
                                        if (this.UC_DetectedMonitorList[i].IndexOf("_Creator") != -1)
                                        {
                                            RegGamingOSDData = sendMonitorCmd.GetScarleMode(1, UC_DetectedMonitorList.Contains("NB"));
                                        }
                                        else if (this.UC_DetectedMonitorList[i].IndexOf("_Summit") != -1)
                                        {
                                            RegGamingOSDData = sendMonitorCmd.GetScarleMode(2, UC_DetectedMonitorList.Contains("NB"));
                                        }
                                        else
                                        {
                                            RegGamingOSDData = sendMonitorCmd.GetScarleMode(3, UC_DetectedMonitorList.Contains("NB"));
                                        }
                                    }
                                    else
                                    {
                                        if (this.UC_DetectedMonitorList[i].IndexOf("_Creator") != -1)
                                        {
                                            RegGamingOSDData = sendMonitorCmd.GetScarleMode(1);
                                        }
                                        else if (this.UC_DetectedMonitorList[i].IndexOf("_Summit") != -1)
                                        {
                                            RegGamingOSDData = sendMonitorCmd.GetScarleMode(2);
                                        }
                                        else
                                        {
                                            RegGamingOSDData = sendMonitorCmd.GetScarleMode(3);
                                        }
                                    }
                                    // The value is cast without a range check. When several
                                    // PELRAVEL entries exist, the last one read is the value left
                                    // in CurEyeRestMode_GamingOSD.
                                    DataCenter.CurEyeRestMode_GamingOSD = (Enum_EyeRestMode_MNT)RegGamingOSDData;
                                }
                                catch (Exception)
                                {
                                    // In this branch a failed read still adds the entry with mode
                                    // 0, and CurEyeRestMode_GamingOSD keeps its earlier value.
                                    RegGamingOSDData = 0;
                                }
                                if (ModeData == "")
                                {
                                    ModeData = this.UC_DetectedMonitorList[i] + "," + RegGamingOSDData.ToString();
                                }
                                else
                                {
                                    ModeData = ModeData + ";" + this.UC_DetectedMonitorList[i] + "," + RegGamingOSDData.ToString();
                                }
                            }
                        }
                        // Sent only when at least one PELRAVEL entry was read.
                        if (ModeData != "")
                        {
                            SetAPI_CMD_Mode_GamingOSDData(ModeData);
                        }
                        // Leaving all-sync unchecked and bOthersChecked cleared marks the PELRAVEL
                        // panel as the active one before the radio buttons and UI are rebuilt.
                        bOthersChecked = false;
                        AllSync.IsChecked = false;

                        Modify_ListRadioButton_MNT();
                        ModifyUIButton("GamingOSD");
                    }
                    else if (this.UC_DetectedMonitorList[CurrentMonitorIndex].Contains("NB"))
                    {
                        // Same pass as the PELRAVEL branch, entered when the current selection is
                        // an NB entry. It differs in the registry fallback for NB and in how a
                        // failed monitor read is stored.
                        string NBData = "";
                        for (int i = 0; i < this.UC_DetectedMonitorList.Count; i++)
                        {
                            if (this.UC_DetectedMonitorList[i].Contains("NB"))
                            {
                                RegNBData = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "EyeRestMode_NB");
                                // When the registry helper returns -1, the NB mode is taken
                                // instead from CurrentColorSpace under TrueColorPath, with "0" as
                                // the default when the value is missing.
                                if (RegNBData == -1) RegNBData = Convert.ToInt16(Registry.GetValue(TrueColorPath, "CurrentColorSpace", "0"));
                                DataCenter.CurEyeRestMode_NB = (Enum_EyeRestMode_NB)RegNBData;
                                SendData_NB(DataCenter.CurEyeRestMode_NB, "NB", true);
                            }
                            else if (this.UC_DetectedMonitorList[i].Contains("PELRAVEL"))
                            {
                                try
                                {
                                    sendMonitorCmd.MonitorIndex = Convert.ToInt16(this.UC_DetectedMonitorList[i].Split('#')[1]);
                                    if (DataCenter.PlatformInfo.PlatformType == Enum_Platform.IntelPLS)
                                    {
                                        if (this.UC_DetectedMonitorList[i].IndexOf("_Creator") != -1)
                                        {
                                            RegGamingOSDData = sendMonitorCmd.GetScarleMode(1, UC_DetectedMonitorList.Contains("NB"));
                                        }
                                        else if (this.UC_DetectedMonitorList[i].IndexOf("_Summit") != -1)
                                        {
                                            RegGamingOSDData = sendMonitorCmd.GetScarleMode(2, UC_DetectedMonitorList.Contains("NB"));
                                        }
                                        else
                                        {
                                            RegGamingOSDData = sendMonitorCmd.GetScarleMode(3, UC_DetectedMonitorList.Contains("NB"));
                                        }
                                    }
                                    else
                                    {
                                        if (this.UC_DetectedMonitorList[i].IndexOf("_Creator") != -1)
                                        {
                                            RegGamingOSDData = sendMonitorCmd.GetScarleMode(1);
                                        }
                                        else if (this.UC_DetectedMonitorList[i].IndexOf("_Summit") != -1)
                                        {
                                            RegGamingOSDData = sendMonitorCmd.GetScarleMode(2);
                                        }
                                        else
                                        {
                                            RegGamingOSDData = sendMonitorCmd.GetScarleMode(3);
                                        }
                                    }
                                    DataCenter.CurEyeRestMode_GamingOSD = (Enum_EyeRestMode_MNT)RegGamingOSDData;
                                }
                                catch (Exception)
                                {
                                    // On failure the mode is taken as User, and that value is
                                    // written into NBData below.
                                    DataCenter.CurEyeRestMode_GamingOSD = Enum_EyeRestMode_MNT.User;
                                    RegGamingOSDData = (int)Enum_EyeRestMode_MNT.User;
                                }
                                // Built in the same "entry,mode;entry,mode" form as ModeData, and
                                // sent only if it is not empty.
                                if (NBData == "")
                                {
                                    NBData = this.UC_DetectedMonitorList[i] + "," + RegGamingOSDData.ToString();
                                }
                                else
                                {
                                    NBData = NBData + ";" + this.UC_DetectedMonitorList[i] + "," + RegGamingOSDData.ToString();
                                }
                            }
                        }
                        if (NBData != "")
                        {
                            SetAPI_CMD_Mode_GamingOSDData(NBData);
                        }
                        bOthersChecked = false;
                        AllSync.IsChecked = false;
                        // Records which selection position this refresh ran for.
                        Log.LibLogWriter("Function = ChangeZone(); CurrentMonitorIndex = " + CurrentMonitorIndex, false);
                        Modify_ListRadioButton_NB();
                        ModifyUIButton("NB");
                    }
                    else
                    {
                        // No mode is read or sent for an other monitor here. The panel is
                        // switched, AllSync is enabled and bOthersChecked is set so later code
                        // treats the selection as an other monitor.
                        AllSync.IsEnabled = true;
                        ModifyUIButton("Others");
                        bOthersChecked = true ;
                        Type_Others.Visibility = Visibility.Visible;
                    }
                }
                // Setting IsChecked in code raises Checked but not Click, so checking the first
                // button here does not run stack_button_Click.
                if (AllSync.IsChecked == false)
                {
                    StackButtonArray[0].stack_button.IsChecked = true;
                }
            }
        }
        /// <summary>
        /// Rebuilds StackButtonArray from UC_DetectedMonitorList. Slots past the list's end become
        /// null, and entries past the array's length get no button. MonitorIndexSync_List ends up
        /// holding the UI positions of PELRAVEL and NB entries only.
        /// </summary>
        public void InitialFunctionStackBtnArray()
        {


            MonitorIndexSync_List.Clear();
            for (int i = 0; i < StackButtonArray.Length; i++)
            {
                if (i < this.UC_DetectedMonitorList.Count)
                {
                    // The tag "position|entry" is what stack_button_Click later splits on '|'. The
                    // third entry, for example, gets the tag "2|" followed by its name.
                    StackButtonArray[i] = new UserControl_SyncBTN(this.UC_DetectedMonitorList[i], i + "|" + this.UC_DetectedMonitorList[i], bShowSync);
                    StackButtonArray[i].Width = 115;

                    // Every selector button shares the one handler, which finds the pressed button
                    // by its tag.
                    StackButtonArray[i].stack_button.Click += stack_button_Click;

                    if (this.UC_DetectedMonitorList[i].Contains("PELRAVEL") || this.UC_DetectedMonitorList[i].Contains("NB"))
                    {
                        MonitorIndexSync_List.Add(i);
                    }
                }
                else
                {
                    StackButtonArray[i] = null;
                }

            }
        }

        /// <summary>
        /// Handles a press on a selector button. It makes the pressed button the only checked one,
        /// stores the selection in fields and the API, then refreshes modes by the kind of entry
        /// pressed: PELRAVEL entries are read and each is re-applied to its monitor, NB entries
        /// re-send the stored NB mode and show its texts, and an other entry loads its per-monitor
        /// registry mode. It ends by broadcasting the current monitor number.
        /// </summary>
        private void stack_button_Click(object sender, RoutedEventArgs e)
        {

            ToggleButton Btn_Sender = sender as ToggleButton;
            for (int i = 0; i < StackButtonArray.Length; i++)
            {
                if (StackButtonArray[i] != null)
                {
                    // Tag is typed object, so != compares references, and the sender matches the
                    // entry whose button holds that same tag object.
                    if (StackButtonArray[i].stack_button.Tag != Btn_Sender.Tag)
                    {
                        StackButtonArray[i].stack_button.IsChecked = false;
                    }
                    else
                    {
                        StackButtonArray[i].stack_button.IsChecked = true;
                    }
                }
            }
            Modify_AllTypeCollapsed();

            // ButtonInfo[0] is the UI position and ButtonInfo[1] is the entry name, as set in
            // InitialFunctionStackBtnArray.
            var ButtonInfo = Btn_Sender.Tag.ToString().Split('|');

            CurrentMonitorIndex = Convert.ToUInt16(ButtonInfo[0]);
            {

                var HandleFriendlyName_temp = ButtonInfo[1];

                // For names with '#', the text after the first '#' becomes
                // CurrentPELRAVELMonitorIndex. TryParse sets it to 0 when parsing fails, and
                // CreatorGaming records whether the name contains "_Creator".
                if (HandleFriendlyName_temp.IndexOf('#') != -1)
                {
                    var PELRAVELMonitorIndex_temp = HandleFriendlyName_temp.Split('#');
                    if (int.TryParse(PELRAVELMonitorIndex_temp[1], out CurrentPELRAVELMonitorIndex))
                    {
                        CurrentPELRAVELMonitorIndex = Convert.ToUInt16(PELRAVELMonitorIndex_temp[1]);
                    }
                    if (ButtonInfo[1].IndexOf("_Creator") == -1)
                    {
                        CreatorGaming = false;
                    }
                    else
                    {
                        CreatorGaming = true;
                    }
                }
            }

            CurrentMonitorFriendlyName = ButtonInfo[1];
            var CurrentMonitorIndex_Reg = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "MonitorIndex_UC");
            // The UI position is always stored. For an other monitor, the position in
            // API_DetectedMonitorList is sent only for entries found there by substring match, and
            // if several match, the last match is the final value sent.
            SetAPI_CMD_Set_Data_DWord("MonitorIndex_UC;" + CurrentMonitorIndex.ToString());
            if (!UC_DetectedMonitorList[CurrentMonitorIndex].Contains("PELRAVEL") && !UC_DetectedMonitorList[CurrentMonitorIndex].Contains("NB"))
            {
                for (int i = 0; i < API_DetectedMonitorList.Count; i++)
                {
                    if (API_DetectedMonitorList[i].IndexOf(UC_DetectedMonitorList[CurrentMonitorIndex]) != -1)
                    {
                        SetAPI_CMD_Set_Data_DWord("MonitorIndex_API;" + i.ToString());
                    }
                }
            }

            //開啟monitor的mode
            if (CurrentMonitorFriendlyName.Contains("PELRAVEL"))
            {
                string ModeData = "";
                for (int i = 0; i < this.UC_DetectedMonitorList.Count; i++)
                {
                    if (this.UC_DetectedMonitorList[i].Contains("NB"))
                    {
                        RegNBData = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "EyeRestMode_NB");
                        DataCenter.CurEyeRestMode_NB = (Enum_EyeRestMode_NB)RegNBData;
                        SendData_NB(DataCenter.CurEyeRestMode_NB, "NB", true);
                    }
                    else if (this.UC_DetectedMonitorList[i].Contains("PELRAVEL"))
                    {
                        // Is false when reading the mode threw, and then the mode is not written
                        // back to that monitor further down.
                        bool bModeRead = true;
                        try
                        {
                            // The IntelPLS branch uses this Int32 conversion, while the other
                            // branch sets MonitorIndex again with Int16, so both branches end with
                            // the same device number.
                            var devID = this.UC_DetectedMonitorList[i].Split('#')[1];

                            sendMonitorCmd.MonitorIndex = Convert.ToInt32(devID);
                            if (DataCenter.PlatformInfo.PlatformType == Enum_Platform.IntelPLS)
                            {
                                if (this.UC_DetectedMonitorList[i].IndexOf("_Creator") != -1)
                                {
                                    RegGamingOSDData = sendMonitorCmd.GetScarleMode(1, UC_DetectedMonitorList.Contains("NB"));
                                }
                                else if (this.UC_DetectedMonitorList[i].IndexOf("_Summit") != -1)
                                {
                                    RegGamingOSDData = sendMonitorCmd.GetScarleMode(2, UC_DetectedMonitorList.Contains("NB"));
                                }
                                else
                                {
                                    RegGamingOSDData = sendMonitorCmd.GetScarleMode(3, UC_DetectedMonitorList.Contains("NB"));
                                }
                            }
                            else
                            {
                                sendMonitorCmd.MonitorIndex = Convert.ToInt16(this.UC_DetectedMonitorList[i].Split('#')[1]);
                                if (this.UC_DetectedMonitorList[i].IndexOf("_Creator") != -1)
                                {
                                    RegGamingOSDData = sendMonitorCmd.GetScarleMode(1);
                                }
                                else if (this.UC_DetectedMonitorList[i].IndexOf("_Summit") != -1)
                                {
                                    RegGamingOSDData = sendMonitorCmd.GetScarleMode(2);
                                }
                                else
                                {
                                    RegGamingOSDData = sendMonitorCmd.GetScarleMode(3);
                                }
                            }
                        }
                        catch (Exception ex2)
                        {
                            RegGamingOSDData = 0;
                            bModeRead = false;
                        }
                        // Unlike ChangeZone, this handler turns a -1 from the read into 0 before
                        // the mode is cast, stored and sent.
                        if (RegGamingOSDData == -1) RegGamingOSDData = 0;
                        DataCenter.CurEyeRestMode_GamingOSD = (Enum_EyeRestMode_MNT)RegGamingOSDData;
                        if (ModeData == "")
                        {
                            ModeData = this.UC_DetectedMonitorList[i] + "," + RegGamingOSDData.ToString();
                        }
                        else
                        {
                            ModeData = ModeData + ";" + this.UC_DetectedMonitorList[i] + "," + RegGamingOSDData.ToString();
                        }



                        // It applies the mode that was just read to each monitor, not only the
                        // clicked one. A monitor whose mode could not be read keeps its own.
                        if (bModeRead && this.UC_DetectedMonitorList[i].Contains("PELRAVEL"))
                        {
                            // Stays 0 when the entry has no '#'.
                            var MonitorIndex = 0;
                            if (this.UC_DetectedMonitorList[i].IndexOf("#") != -1)
                            {
                                MonitorIndex = Convert.ToUInt16(this.UC_DetectedMonitorList[i].Split('#')[1]);
                            }
                            var wcnt = 0;
                            // Waits while isBusy is set, polling up to 150 times at 20 ms, which
                            // is about 3 seconds, and then goes on regardless. A click handler
                            // runs on the UI thread, so the window does not respond during this
                            // wait.
                            while (isBusy && wcnt++ < 150) { System.Threading.Thread.Sleep(20); }

                            // CreatorGaming is set for each entry's SetMonitorModeByIndex call and
                            // restored afterwards. The value taken from the clicked button
                            // therefore survives the loop.
                            var CreatorGaming_new = CreatorGaming;

                            if (this.UC_DetectedMonitorList[i].IndexOf("_Creator") != -1)
                            {
                                try
                                {
                                    int value = 0;
                                    monitorUnit = MonitorControlLibrary.MonitorUnit.GetInstance();
                                    // For "_Creator" entries, when USERMODE reads 8 or more and
                                    // P0465 reads 1, P0465 is set to 0 before the mode is applied.
                                    // These calls address devCoordinator.GetMonitorIndex(), not
                                    // this entry's MonitorIndex, and any failure is ignored.
                                    monitorUnit.GetMonitorStatus(CommandType.USERMODE, devCoordinator.GetMonitorIndex(), out value);
                                    if (value >= 8)
                                    {
                                        monitorUnit.GetMonitorStatus(CommandType.P0465, devCoordinator.GetMonitorIndex(), out value);
                                        if (value == 1)
                                        {
                                            monitorUnit.SettingChanged(CommandType.P0465, 0, devCoordinator.GetMonitorIndex());
                                        }
                                    }
                                }
                                catch
                                {
                                }

                                CreatorGaming = true;
                                // The selector passed is 1, 2 or 3, the same value used to read
                                // this entry's mode, so each monitor gets back the mode that was
                                // read from it.
                                SetMonitorModeByIndex(MonitorIndex, Convert.ToInt16(RegGamingOSDData), 1);
                            }
                            else if (this.UC_DetectedMonitorList[i].IndexOf("_Summit") != -1)
                            {
                                CreatorGaming = false;
                                SetMonitorModeByIndex(MonitorIndex, Convert.ToInt16(RegGamingOSDData), 2);
                            }
                            else
                            {
                                CreatorGaming = false;
                                SetMonitorModeByIndex(MonitorIndex, Convert.ToInt16(RegGamingOSDData), 3);
                            }
                            CreatorGaming = CreatorGaming_new;
                        }
                    }
                }
                if (ModeData != "")
                {
                    SetAPI_CMD_Mode_GamingOSDData(ModeData);
                }
                bOthersChecked = false;
                AllSync.IsChecked = false;

                Modify_ListRadioButton_MNT();
                ModifyUIButton("GamingOSD");
            }
            else if (CurrentMonitorFriendlyName.Contains("NB"))
            {
                // Same pass for an NB selection, except that the NB entry also fills ModeTitle and
                // ModeContent with texts for its mode.
                string ModeData = "";
                for (int i = 0; i < this.UC_DetectedMonitorList.Count; i++)
                {
                    if (this.UC_DetectedMonitorList[i].Contains("NB"))
                    {
                        RegNBData = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "EyeRestMode_NB");
                        DataCenter.CurEyeRestMode_NB = (Enum_EyeRestMode_NB)RegNBData;
                        SendData_NB(DataCenter.CurEyeRestMode_NB, "NB", true);
                        try
                        {
                            // Takes the first merged dictionary whose source path contains the
                            // MultiLang folder. If none matches, or a dictionary has no Source, an
                            // exception follows and the catch clears both texts.
                            ResourceDictionary langDictionary = Application.Current.Resources.MergedDictionaries
                                .Where(x => x.Source.OriginalString.Contains("pack://application:,,,/UC_True Color;Component/MultiLang/"))
                                .FirstOrDefault();
                            string titleKey = null;
                            string contentKey = null;
                            // Modes 0 to 6, 8 and 9 have texts. Any other value, 7 included,
                            // leaves both keys null, and the current texts stay as they are.
                            switch (RegNBData)
                            {
                                case 0:
                                    titleKey = "T_TC_Eyerest_NB_sRGB";
                                    contentKey = "sRGB_Content";
                                    break;
                                case 1:
                                    titleKey = "T_TC_Eyerest_NB_Customize";
                                    contentKey = "Customize_Content";
                                    break;
                                case 2:
                                    titleKey = "T_TC_Eyerest_NB_Gamer";
                                    contentKey = "Gamer_Content";
                                    break;
                                case 3:
                                    titleKey = "T_TC_Eyerest_NB_Movie";
                                    contentKey = "Movie_Content";
                                    break;
                                case 4:
                                    titleKey = "T_TC_Eyerest_NB_AntiBlue";
                                    contentKey = "Anti-blue_Content";
                                    break;
                                case 5:
                                    titleKey = "T_TC_Eyerest_NB_Office";
                                    contentKey = "Office_Content";
                                    break;
                                case 6:
                                    titleKey = "T_TC_Eyerest_NB_AdobeRGB";
                                    contentKey = "AdobeRGB_Content";
                                    break;
                                case 8:
                                    titleKey = "T_TC_Eyerest_NB_DCIP3";
                                    contentKey = "DCI-P3_Content";
                                    break;
                                case 9:
                                    titleKey = "T_TC_Eyerest_NB_DisplayP3";
                                    contentKey = "Display P3_Content";
                                    break;
                            }
                            if (titleKey != null)
                            {
                                // A missing key makes the indexer return null, so ToString throws
                                // and the catch clears both texts. Each text is also set as the
                                // automation name for screen readers.
                                ModeTitle.Text = langDictionary[titleKey].ToString();
                                ModeContent.Text = langDictionary[contentKey].ToString();
                                ModeTitle.SetValue(AutomationProperties.NameProperty, langDictionary[titleKey]);
                                ModeContent.SetValue(AutomationProperties.NameProperty, langDictionary[contentKey]);
                            }
                        }
                        catch (Exception)
                        {
                            ModeTitle.Text = "";
                            ModeContent.Text = "";
                        }
                    }
                    else if (this.UC_DetectedMonitorList[i].Contains("PELRAVEL"))
                    {
                        // Unlike the other paths, no try surrounds these calls. A failure here
                        // leaves this method through the exception.
                        sendMonitorCmd.MonitorIndex = Convert.ToInt16(this.UC_DetectedMonitorList[i].Split('#')[1]);
                        if (DataCenter.PlatformInfo.PlatformType == Enum_Platform.IntelPLS)
                        {
                            if (this.UC_DetectedMonitorList[i].IndexOf("_Creator") != -1)
                            {
                                RegGamingOSDData = sendMonitorCmd.GetScarleMode(1, UC_DetectedMonitorList.Contains("NB"));
                            }
                            else if (this.UC_DetectedMonitorList[i].IndexOf("_Summit") != -1)
                            {
                                RegGamingOSDData = sendMonitorCmd.GetScarleMode(2, UC_DetectedMonitorList.Contains("NB"));
                            }
                            else
                            {
                                RegGamingOSDData = sendMonitorCmd.GetScarleMode(3, UC_DetectedMonitorList.Contains("NB"));
                            }
                        }
                        else
                        {
                            if (this.UC_DetectedMonitorList[i].IndexOf("_Creator") != -1)
                            {
                                RegGamingOSDData = sendMonitorCmd.GetScarleMode(1);
                            }
                            else if (this.UC_DetectedMonitorList[i].IndexOf("_Summit") != -1)
                            {
                                RegGamingOSDData = sendMonitorCmd.GetScarleMode(2);
                            }
                            else
                            {
                                RegGamingOSDData = sendMonitorCmd.GetScarleMode(3);
                            }
                        }

                        DataCenter.CurEyeRestMode_GamingOSD = (Enum_EyeRestMode_MNT)RegGamingOSDData;
                        if (ModeData == "")
                        {
                            ModeData = this.UC_DetectedMonitorList[i] + "," + RegGamingOSDData.ToString();
                        }
                        else
                        {
                            ModeData = ModeData + ";" + this.UC_DetectedMonitorList[i] + "," + RegGamingOSDData.ToString();
                        }
                    }
                }
                if (ModeData != "")
                {
                    SetAPI_CMD_Mode_GamingOSDData(ModeData);
                }
                bOthersChecked = false;
                AllSync.IsChecked = false;
                Modify_ListRadioButton_NB();
                ModifyUIButton("NB");
            }
            else
            {
                AllSync.IsEnabled = true;
                // Read from a fixed registry path. When it equals this monitor's stored mode,
                // CMD_Clear_Promote is sent before the mode is applied.
                int PromoteMode = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "PromoteMode");
                // Each other monitor keeps its own key, EyeRestMode_ followed by the entry name.
                // When the helper returns -1 the mode defaults to 5, and that value is also what
                // gets compared with PromoteMode.
                RegOthersData = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "EyeRestMode_" + CurrentMonitorFriendlyName);
                if (RegOthersData == -1) RegOthersData = 5;
                DataCenter.CurEyeRestMode_Others = (Enum_EyeRestMode_Others)RegOthersData;
                if (PromoteMode.Equals(RegOthersData))
                {
                    C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Clear_Promote);
                }

                SendData_Others(DataCenter.CurEyeRestMode_Others, true);

                ModifyUIButton("Others");
                bOthersChecked = true;
                Type_Others.Visibility = Visibility.Visible;

                // The eye-rest slider appears only for the EyeRest mode, after its gamma has been
                // loaded.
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


            // Checked again at the end, because the steps above can change toggle states,
            // including AllSync.
            Btn_Sender.IsChecked = true;

            // bSelfApply is true only while this send runs and is cleared right after it.
            bSelfApply = true;
            // The payload keeps byte 0 of CMD_Mode_SyncData_DWord, because Array.Resize keeps
            // existing elements, and puts the UTF-8 text after it with a one-based monitor number.
            // CurrentMonitorIndex 1 gives "CurrentMonitor,2", which is 16 bytes, so the array's
            // length becomes 17.
            JSON_Bytes = Encoding.UTF8.GetBytes("CurrentMonitor," + (CurrentMonitorIndex + 1).ToString());
            Array.Resize(ref DataCenter.CMD_Mode_SyncData_DWord, 1 + JSON_Bytes.Length);
            Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Mode_SyncData_DWord, 1, JSON_Bytes.Length);
            C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Mode_SyncData_DWord);
            bSelfApply = false;
            try
            {
                // The mode title and text show only for an NB selection, and any failure while
                // switching them is ignored.
                if (UC_DetectedMonitorList[CurrentMonitorIndex].Contains("NB"))
                {
                    ModeTitle.Visibility = Visibility.Visible;
                    ModeContent.Visibility = Visibility.Visible;
                }
                else
                {
                    ModeTitle.Visibility = Visibility.Collapsed;
                    ModeContent.Visibility = Visibility.Collapsed;
                }
            }
            catch
            {
            }
        }
    }

}
