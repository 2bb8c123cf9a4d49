/*
 * Reacts to device and colour-theme events for the colour-mode panel, and sets the panel up when
 * it loads. The monitor-list and theme handlers return early unless the component's data key
 * exists, then do their work inside Dispatcher.Invoke. The static USB handlers instead block the
 * calling thread while they poll the registry, then send a command and notify the monitor
 * detector. The theme handler either pushes the Gamer mode to supporting displays, saving each old
 * mode under a Temp_ key first, or restores modes from those Temp_ keys; both paths rebuild the
 * semicolon-separated sync string, where field 0 is the sync-all mode and field i+1 belongs to
 * UC_DetectedMonitorList[i]. UC_DetectedMonitorList, SupportStyleList, SyncStyleArray and the
 * radio-button lists are shared with the rest of the class and are read by index in step with each
 * other.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Management;
using CS_CommonAPI;
using GamingMonitor.Helper;

namespace UC_True_Color
{
    /// <summary>
    /// UC_MainEntry.xaml 的互動邏輯
    /// </summary>
    public partial class UC_MainEntry : UserControl
    {
        /// <summary>
        /// ManagementEventWatcher raises EventArrived on a worker thread, so all control access
        /// goes through Dispatcher.Invoke, which blocks this thread until the refresh has finished.
        /// </summary>
        internal void DetectedMonitorList_EventWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            // An event that arrives before the True Color data key exists is ignored, and nothing
            // is reloaded or rebuilt.
            if (!C_Registry.IsKeyExist("Component\\True Color\\Data"))
                return;

            Dispatcher.Invoke(new Action(() =>
            {
                // Data is reloaded and compared before the stack buttons are rebuilt.
                // InitialFunctionStackBtnArray runs before ChangeZone is handed StackButtonArray,
                // the same pairing UserControl_Loaded uses.
                LoadGamingOSDData();
                CompareSupportModel();
                CompareAll();
                InitialFunctionStackBtnArray();
                ChangeZone(StackButtonArray);
            }));
        }

        /// <summary>
        /// Static, so it works only on static state such as usbDateTimeNow, startDateTimeNow and
        /// DataCenter. It blocks its caller with Thread.Sleep for at least 100 ms each time it
        /// handles an arrival.
        /// </summary>
        public static void InstanceCreationEvent(string sender)
        {
            // Only these two hardware ID strings are handled. The comparison is exact and
            // case-sensitive, so any other device, or the same ID with extra text, returns without
            // effect.
            if (sender == "VID_1462&PID_3FA4" || sender == "VID_1462&PID_3FA3")
            {
                // Ticks are 100 ns units, so dividing by TicksPerMillisecond (10000) gives
                // milliseconds. A repeat arrival within 1000 ms of the last handled one is
                // dropped; for example, 5,000,000 ticks is 500 ms and returns here.
                if ((DateTime.Now.Ticks - usbDateTimeNow.Ticks) / (double)TimeSpan.TicksPerMillisecond < 1000)
                {
                    // Returning here skips the poll, the command and DeviceChanged together, so
                    // repeated events close together lead to a single notification.
                    return;
                }
                else
                {
                    string m_strUsbInit = string.Empty;
                    double nTimerValue = 0;
                    // The timestamp is taken before the poll, so another arrival or removal that
                    // comes within 1000 ms of this moment is dropped by the check above.
                    usbDateTimeNow = DateTime.Now;
                    // The do-while always sleeps and reads once. It then keeps polling every 100
                    // ms while USBInit reads "1" and fewer than 6000 ms have passed since
                    // startDateTimeNow. For example, at 5950 ms the next pass reaches about 6050
                    // ms and the loop ends with USBInit still "1".
                    do
                    {
                        System.Threading.Thread.Sleep(100);
                        m_strUsbInit = C_Registry.GetKeyValue("Component\\Monitor Center", "USBInit");
                        nTimerValue = (DateTime.Now.Ticks - startDateTimeNow.Ticks) / (double)TimeSpan.TicksPerMillisecond;
                    } while ((m_strUsbInit == "1") && nTimerValue < 6000);

                    // The payload is the single UTF-8 byte for "1".
                    byte[] json_bytes = Encoding.UTF8.GetBytes("1");
                    // Resizing to 3 + 1 = 4 leaves the first three bytes of the shared command
                    // array in place. The copy then writes the payload at index 3, replacing any
                    // earlier payload.
                    Array.Resize(ref DataCenter.CMD_Send_UsbInit, 3 + json_bytes.Length);
                    Array.Copy(json_bytes, 0, DataCenter.CMD_Send_UsbInit, 3, json_bytes.Length);
                    C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Send_UsbInit);
                    // DeviceChanged runs on the calling thread, only after the command has been
                    // sent, once per handled event.
                    MonitorDetector.GetInstance().DeviceChanged();
                }
            }
        }
        /// <summary>
        /// Handles removal with the same steps as InstanceCreationEvent and shares usbDateTimeNow
        /// with it. A removal that follows a handled arrival within 1000 ms is therefore dropped as
        /// well.
        /// </summary>
        public static void InstanceDeletionEvent(string sender)
        {
            if (sender == "VID_1462&PID_3FA4" || sender == "VID_1462&PID_3FA3")
            {
                if ((DateTime.Now.Ticks - usbDateTimeNow.Ticks) / (double)TimeSpan.TicksPerMillisecond < 1000)
                {
                    return;
                }
                else
                {
                    string m_strUsbInit = string.Empty;
                    double nTimerValue = 0;
                    usbDateTimeNow = DateTime.Now;
                    do
                    {
                        System.Threading.Thread.Sleep(100);
                        m_strUsbInit = C_Registry.GetKeyValue("Component\\Monitor Center", "USBInit");
                        nTimerValue = (DateTime.Now.Ticks - startDateTimeNow.Ticks) / (double)TimeSpan.TicksPerMillisecond;
                    } while ((m_strUsbInit == "1") && nTimerValue < 6000);

                    byte[] json_bytes = Encoding.UTF8.GetBytes("1");
                    // Rewrites the same shared CMD_Send_UsbInit buffer as the arrival handler;
                    // both leave it at length 4.
                    Array.Resize(ref DataCenter.CMD_Send_UsbInit, 3 + json_bytes.Length);
                    Array.Copy(json_bytes, 0, DataCenter.CMD_Send_UsbInit, 3, json_bytes.Length);
                    C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Send_UsbInit);
                    MonitorDetector.GetInstance().DeviceChanged();
                }
            }
        }

        /// <summary>
        /// Applies the colour theme stored in the registry. The GameMode value pushes Gamer to
        /// displays and the DefaultMode value restores saved modes; any other value only runs the
        /// registry reads inside the dispatcher call.
        /// </summary>
        internal void ColorTheme_EventWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            // Same data-key guard as the monitor-list handler.
            if (!C_Registry.IsKeyExist("Component\\True Color\\Data"))
                return;

            int Reg_ColorTheme = C_Registry.GetKeyIntValue("Component\\Base Module\\GameData", "ColorTheme");
            // A -1 from GetKeyIntValue ends the handler before any sync data is read or any
            // command is sent.
            if (Reg_ColorTheme == (-1))
                return;

            // Everything below reads or changes controls, so it runs on the UI thread. Invoke
            // blocks the watcher thread until it finishes, including any isBusy waits and device
            // calls inside.
            Dispatcher.Invoke(new Action(() =>
            {
                // CurrentMode holds the sync string. After the split, field 0 is the sync-all mode
                // and field i+1 belongs to UC_DetectedMonitorList[i], so the array needs at least
                // one more field than there are monitors.
                string SyncData = C_Registry.GetExternKeyValue
                            ("SOFTWARE\\Wow6432Node\\PELRAVEL\\PELRAVEL Center\\SyncData", "CurrentMode");
                C_Registry.GetKeyIntValue("Component\\True Color\\Data", "PromoteMode");


                string[] strSyncData_pair = SyncData.Split(';');
                // Gamer branch, in three stages: select the Gamer button in the visible panel,
                // push Gamer to each supporting display after backing up its old mode, then
                // rebuild and store the sync string.
                if (Reg_ColorTheme == (int)Enum_ColorTheme.GameMode)//EyeRestMode_Game
                {
                    // Only the first visible panel, in the order Others, GamingOSD, NB, Sync, gets
                    // its radio selection changed.
                    if (Type_Others.Visibility == Visibility.Visible)
                    {
                        DataCenter.CurEyeRestMode_Others = Enum_EyeRestMode_Others.Game;
                        // Only the selection changes here; Others displays are not sent any mode
                        // in this branch.
                        Mode_Others_Game.IsChecked = true;
                    }
                    else if (Type_GamingOSD.Visibility == Visibility.Visible) //GamingOSD ONLY
                    {
                        // On the GamingOSD panel the selection changes only when the selected
                        // monitor's entry contains one of the MA, MP or ME model strings;
                        // otherwise the buttons stay as they are.
                        if (UC_DetectedMonitorList[CurrentMonitorIndex].Contains("PELRAVEL MA") 
                            || UC_DetectedMonitorList[CurrentMonitorIndex].Contains("PELRAVEL MP") 
                            || UC_DetectedMonitorList[CurrentMonitorIndex].Contains("PELRAVEL ME"))
                        {
                            DataCenter.CurEyeRestMode_GamingOSD = Enum_EyeRestMode_MNT.Gamer;
                            bool bSupport = false;
                            // Button Tags hold mode numbers. The first button whose Tag equals
                            // Gamer's value is checked; if no Tag matches, the first button is
                            // checked instead.
                            for (int i = 0; i < ListRadioButton_MNT.Count; i++)
                            {
                                if (Convert.ToInt16(ListRadioButton_MNT[i].Tag) == (int)DataCenter.CurEyeRestMode_GamingOSD)
                                {
                                    ListRadioButton_MNT[i].IsChecked = true;
                                    bSupport = true;
                                    break;
                                }
                            }
                            if (!bSupport)
                                ListRadioButton_MNT[0].IsChecked = true;
                        }
                    }
                    else if (Type_NB.Visibility == Visibility.Visible) //NB ONLY
                    {
                        // The NB panel follows the same match-or-first-button rule, using NB mode
                        // numbers.
                        DataCenter.CurEyeRestMode_NB = Enum_EyeRestMode_NB.Gamer;
                        bool bSupport = false;
                        for (int i = 0; i < ListRadioButton_NB.Count; i++)
                        {
                            if (Convert.ToInt16(ListRadioButton_NB[i].Tag) == (int)DataCenter.CurEyeRestMode_NB)
                            {
                                ListRadioButton_NB[i].IsChecked = true;
                                bSupport = true;
                                break;
                            }
                        }
                        if (!bSupport)
                            ListRadioButton_NB[0].IsChecked = true;
                    }
                    else if (Type_Sync_MNT.Visibility == Visibility.Visible)
                    {
                        // Unlike the other panels, the Sync panel has no fallback: if no button
                        // carries Gamer's value, no check state is changed.
                        DataCenter.CurEyeRestMode_Sync = Enum_EyeRestMode_MNT.Gamer;

                        for (int i = 0; i < ListRadioButton_Sync.Count; i++)
                        {
                            if (Convert.ToInt16(ListRadioButton_Sync[i].Tag) == (int)DataCenter.CurEyeRestMode_Sync)
                            {
                                ListRadioButton_Sync[i].IsChecked = true;
                                break;
                            }
                        }
                    }
                    //列出要改變的結果
                    for (int i = 0; i < UC_DetectedMonitorList.Count; i++)
                    {
                        // NB is tested before the vendor prefix, so an entry containing both takes
                        // the NB path.
                        if (UC_DetectedMonitorList[i].Contains("NB"))
                        {
                            // The current NB mode is saved under Temp_EyeRestMode_NB#0 before it
                            // is overwritten, and the DefaultMode branch reads that key back
                            // first. For example, stored mode 2 gives "Temp_EyeRestMode_NB#0;2",
                            // which is 23 bytes, so the command array is resized to 24 with the
                            // text starting at index 1.
                            int Reg_struct = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "EyeRestMode_NB");
                            JSON_Bytes = Encoding.UTF8.GetBytes(string.Format("Temp_EyeRestMode_NB#0;{0}", Reg_struct));
                            Array.Resize(ref DataCenter.CMD_Set_Temp_Monitor_Mode, 1 + JSON_Bytes.Length);
                            Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Set_Temp_Monitor_Mode, 1, JSON_Bytes.Length);
                            C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Set_Temp_Monitor_Mode);

                            // The NB field takes Gamer's numeric enum value, whereas display
                            // fields take a 1-based position in their style list.
                            strSyncData_pair[i + 1] = Convert.ToInt16(Enum_EyeRestMode_NB.Gamer).ToString();
                            // SendData_NB is called here with false as the last argument, while
                            // the DefaultMode branch calls it with true.
                            SendData_NB(Enum_EyeRestMode_NB.Gamer, "NB", false);
                            SetAPI_CMD_Set_Data_DWord("EyeRestMode_NB;" + Convert.ToInt16(Enum_EyeRestMode_NB.Gamer).ToString());

                            try
                            {
                                // The first merged dictionary whose source contains the MultiLang
                                // path supplies the texts. If none is found or a key is missing,
                                // the exception is swallowed and the title and content keep their
                                // old text.
                                ResourceDictionary m_ResourceDictionary = Application.Current.Resources.MergedDictionaries.Where(x => x.Source.OriginalString.Contains("pack://application:,,,/UC_True Color;Component/MultiLang/")).FirstOrDefault();
                                ModeTitle.Text = m_ResourceDictionary["T_TC_Eyerest_NB_Gamer"].ToString();
                                ModeContent.Text = m_ResourceDictionary["Gamer_Content"].ToString();
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else if (UC_DetectedMonitorList[i].Contains("PELRAVEL"))
                        {
                            if (UC_DetectedMonitorList[i].Contains("PELRAVEL MA") 
                                || UC_DetectedMonitorList[i].Contains("PELRAVEL MP") 
                                || UC_DetectedMonitorList[i].Contains("PELRAVEL ME"))
                            {
                                // SupportStyleList[i] lists the style names the monitor supports. A
                                // monitor without Gamer gets no Temp_ backup, no command and no
                                // change to its sync field.
                                for (int j = 0; j < SupportStyleList[i].Count; j++)
                                {
                                    // Style names are compared with the enum member's name, so a
                                    // list entry must match Gamer's ToString text exactly.
                                    if (SupportStyleList[i][j] == Enum_EyeRestMode_MNT.Gamer.ToString())
                                    {
                                        // The display's current mode is backed up under a Temp_
                                        // key named after the full list entry before Gamer
                                        // replaces it. The command uses the same one-byte-prefix
                                        // layout as the NB case.
                                        int Reg_struct = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "EyeRestMode_" + UC_DetectedMonitorList[i]);
                                        JSON_Bytes = Encoding.UTF8.GetBytes(string.Format("Temp_EyeRestMode_{0};{1}", UC_DetectedMonitorList[i], Reg_struct));
                                        Array.Resize(ref DataCenter.CMD_Set_Temp_Monitor_Mode, 1 + JSON_Bytes.Length);
                                        Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Set_Temp_Monitor_Mode, 1, JSON_Bytes.Length);
                                        C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Set_Temp_Monitor_Mode);

                                        // Stores the 1-based position of Gamer in this display's
                                        // style list. For example, Gamer at j = 3 writes "4" into
                                        // field i + 1.
                                        strSyncData_pair[i + 1] = (j + 1).ToString();

                                        // SendData_GamingOSD takes the list index i, while the
                                        // registry key below is built from the entry text.
                                        SendData_GamingOSD(Enum_EyeRestMode_MNT.Gamer, i, false);
                                        // The registry record holds the Gamer enum number, not its
                                        // list position.
                                        SetAPI_CMD_Set_Data_DWord("EyeRestMode_" + UC_DetectedMonitorList[i]
                                            + ";" + Convert.ToInt16(Enum_EyeRestMode_MNT.Gamer).ToString());

                                        if (UC_DetectedMonitorList[i].Contains("PELRAVEL"))
                                        {
                                            Int32 nProductID = 0;

                                            // The product ID is the text after the first '#': an
                                            // entry ending in "#3" gives 3, and an entry without
                                            // '#' leaves it at 0.
                                            if (UC_DetectedMonitorList[i].IndexOf("#") != -1)
                                                nProductID = Convert.ToUInt16(UC_DetectedMonitorList[i].Split('#')[1]);

                                            // Waits for isBusy to clear, checking every 20 ms for
                                            // at most 150 checks (about 3 s), then continues
                                            // whether or not it cleared.
                                            int nCount = 0;
                                            while (isBusy && nCount++ < 150)
                                            {
                                                Thread.Sleep(20);
                                            }
                                            // Entries containing "_Creator" still get the backup,
                                            // the sync field and the registry write, but no
                                            // SetMonitorModeByIndex call.
                                            if (UC_DetectedMonitorList[i].IndexOf("_Creator") == -1)
                                            {
                                                SetMonitorModeByIndex(nProductID, Convert.ToInt16(Enum_EyeRestMode_MNT.Gamer), (int)Enum_Mode_Status.Local_Mode);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Both index keys are set to the selected monitor after all displays have been
                    // handled.
                    SetAPI_CMD_Set_Data_DWord("MonitorIndex_UC;" + CurrentMonitorIndex);
                    SetAPI_CMD_Set_Data_DWord("MonitorIndex_API;" + CurrentMonitorIndex);

                    //計算並且改變Mode LIST Item
                    string SyncDataSet = "";
                    // Rebuilds the string field by field. Field 0 adds no separator and each later
                    // field adds ";" first, so the field count is kept. An empty field 0 stays
                    // empty, so three fields give a result shaped like ";a;b".
                    for (int i = 0; i < strSyncData_pair.Length; i++)
                    {
                        if (i == 0)
                        {
                            if (strSyncData_pair[i] != "")
                            {
                                // Field 0 becomes Gamer's 1-based position in SyncStyleArray. If
                                // Gamer is absent, the old field is kept after a round trip
                                // through Convert.ToInt16, so "03" becomes "3".
                                bool bSupport = false;
                                for (int j = 0; j < SyncStyleArray.Count; j++)
                                {
                                    if (SyncStyleArray[j] == Enum_EyeRestMode_MNT.Gamer.ToString())
                                    {
                                        bSupport = true;
                                        SyncDataSet += (j + 1).ToString();
                                    }
                                }
                                if (!bSupport)
                                {
                                    SyncDataSet = Convert.ToInt16(strSyncData_pair[i]).ToString();
                                }
                            }
                        }
                        else
                        {
                            SyncDataSet += ";";

                            // "PELRAVEL M" covers MA, MP and ME as well as any other M model. Other
                            // PELRAVEL models keep their old field.
                            if (UC_DetectedMonitorList[i - 1].Contains("PELRAVEL"))
                            {
                                if (UC_DetectedMonitorList[i - 1].Contains("PELRAVEL M"))
                                {
                                    for (int j = 0; j < SupportStyleList[i - 1].Count; j++)
                                    {
                                        if (SupportStyleList[i - 1][j] == Enum_EyeRestMode_MNT.Gamer.ToString())
                                        {
                                            SyncDataSet += (j + 1).ToString();
                                        }
                                    }
                                }
                                else
                                {
                                    SyncDataSet += strSyncData_pair[i].ToString();
                                }
                            }
                            else if (UC_DetectedMonitorList[i - 1].Contains("NB"))
                            {
                                // The NB field keeps the mode value set above.
                                SyncDataSet += strSyncData_pair[i].ToString();
                            }
                            else
                            {
                                // Entries that are neither NB nor vendor entries get the 1-based
                                // position of the Others Game style. With no match only the
                                // separator is added, leaving that field empty.
                                for (int j = 0; j < SupportStyleList[i - 1].Count; j++)
                                {
                                    if (SupportStyleList[i - 1][j] == Enum_EyeRestMode_Others.Game.ToString())
                                    {
                                        SyncDataSet += (j + 1).ToString();
                                    }
                                }
                            }
                        }
                    }
                    // Writes the rebuilt string back through SetCurrentMode_SyncData, as the
                    // DefaultMode branch also does.
                    SetCurrentMode_SyncData(SyncDataSet);

                }
                else if (Reg_ColorTheme == ((int)Enum_ColorTheme.DefaultMode))
                {
                    // DefaultMode branch: restores each display's mode, preferring the Temp_
                    // backups the Gamer branch saved. It then rebuilds the sync string and updates
                    // the radio buttons and resends modes.
                    string strSyncData = "";
                    int ModeValue = 0;
                    for (int strSyncData_pair_index = 0; strSyncData_pair_index < strSyncData_pair.Length; strSyncData_pair_index++)
                    {
                        if (strSyncData_pair_index == 0)
                        {
                            if (strSyncData_pair[strSyncData_pair_index] != "")
                            {
                                // Field 0 is rebuilt from the stored EyeRestMode_Sync value, not
                                // from the old field. When SyncStyleArray is empty, no position
                                // can be found and the raw value is written, so a stored -1
                                // becomes "-1".
                                ModeValue = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "EyeRestMode_Sync");
                                if (SyncStyleArray.Count > 0)
                                {
                                    // With no stored value, the first style in SyncStyleArray is
                                    // taken as the mode. Enum values 0 through 13 are compared
                                    // with it by name; a match sets ModeValue to that value and
                                    // writes position 1.
                                    if (ModeValue == (-1))
                                    {
                                        for (int i = 0; i < 14; i++)
                                        {
                                            if (SyncStyleArray[0] == ((Enum_EyeRestMode_MNT)i).ToString())
                                            {
                                                strSyncData += 1.ToString();
                                                ModeValue = i;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Otherwise the stored value's enum name is looked up in
                                        // SyncStyleArray and written as a 1-based position; for
                                        // example, a name at index 2 gives "3".
                                        for (int i = 0; i < SyncStyleArray.Count; i++)
                                        {
                                            if (SyncStyleArray[i] == ((Enum_EyeRestMode_MNT)ModeValue).ToString())
                                            {
                                                strSyncData += (i + 1).ToString();
                                            }
                                        }
                                    }
                                    // CurEyeRestMode_Sync is updated only when SyncStyleArray has
                                    // entries. The Sync radio selection after the loop reads it.
                                    DataCenter.CurEyeRestMode_Sync = (Enum_EyeRestMode_MNT)ModeValue;
                                }
                                // An empty result means no position matched, so the raw mode
                                // number is written instead.
                                if (strSyncData == "")
                                {
                                    strSyncData = ModeValue.ToString();
                                }
                            }
                        }
                        else
                        {
                            // Each monitor field starts with the separator, so a field that gets
                            // no value stays empty but keeps its slot.
                            strSyncData += ";";

                            if (UC_DetectedMonitorList.Count > 0)
                            {
                                // Only the first monitor in the list decides which branch runs.
                                // When the first entry is not NB, non-PELRAVEL monitors append
                                // nothing but the separator.
                                if (UC_DetectedMonitorList[0].Contains("NB"))
                                {
                                    // Vendor display: the mode is restored from the Temp_ backup
                                    // first. If reading or converting the backup throws, the
                                    // stored EyeRestMode_ key is used instead.
                                    if (UC_DetectedMonitorList[strSyncData_pair_index - 1].Contains("PELRAVEL"))
                                    {
                                        try
                                        {
                                            ModeValue = Convert.ToInt16(C_Registry.GetKeyValue("Component\\True Color\\Data", "Temp_EyeRestMode_" + UC_DetectedMonitorList[strSyncData_pair_index - 1]));
                                        }
                                        catch
                                        {
                                            ModeValue = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "EyeRestMode_" + UC_DetectedMonitorList[strSyncData_pair_index - 1]);
                                        }
                                        // A -1 becomes 0 before the cast to the MNT mode.
                                        if (ModeValue == (-1))
                                            ModeValue = 0;
                                        // The restored mode is also stored in
                                        // CurEyeRestMode_GamingOSD, which the second pass below
                                        // uses to pick the MNT button.
                                        DataCenter.CurEyeRestMode_GamingOSD = (Enum_EyeRestMode_MNT)ModeValue;
                                        bool bSupport = false;
                                        // The restored mode is written as its 1-based position in
                                        // this display's style list, or as the raw number when the
                                        // style is not supported.
                                        for (int i = 0; i < SupportStyleList[strSyncData_pair_index - 1].Count; i++)
                                        {
                                            if (SupportStyleList[strSyncData_pair_index - 1][i] == DataCenter.CurEyeRestMode_GamingOSD.ToString())
                                            {
                                                bSupport = true;
                                                strSyncData += (i + 1).ToString();
                                            }
                                        }
                                        if (!bSupport)
                                        {
                                            strSyncData += ModeValue.ToString();
                                        }

                                        // The gate checks the currently selected monitor, while
                                        // the product ID comes from the entry being processed;
                                        // _Creator entries are excluded.
                                        if (UC_DetectedMonitorList[CurrentMonitorIndex].IndexOf("_Creator") == -1 && (
                                            UC_DetectedMonitorList[CurrentMonitorIndex].Contains("PELRAVEL MA") 
                                            || UC_DetectedMonitorList[CurrentMonitorIndex].Contains("PELRAVEL MP") 
                                            || UC_DetectedMonitorList[CurrentMonitorIndex].Contains("PELRAVEL ME")))
                                        {
                                            try
                                            {

                                                // An entry without '#', or with a non-numeric ID,
                                                // throws here. The catch then skips the device call,
                                                // and the sync field has already been written.
                                                Int32 nProductID = Convert.ToInt32(UC_DetectedMonitorList[strSyncData_pair_index - 1].Split(
                                                    '#')[1]);
                                                // The device gets the raw restored mode number, not
                                                // the list position written into the string.
                                                SetMonitorModeByIndex(nProductID, ModeValue, (int)Enum_Mode_Status.Local_Mode);
                                            }
                                            catch
                                            {

                                            }
                                        }
                                    }
                                    else if (UC_DetectedMonitorList[strSyncData_pair_index - 1].Contains("NB"))
                                    {
                                        try
                                        {
                                            // The NB backup key name is fixed. If that key can't
                                            // be read or converted, EyeRestMode_NB is used
                                            // instead.
                                            ModeValue = Convert.ToInt16(C_Registry.GetKeyValue("Component\\True Color\\Data", "Temp_EyeRestMode_NB#0"));
                                        }
                                        catch
                                        {
                                            ModeValue = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "EyeRestMode_NB");
                                        }
                                        DataCenter.CurEyeRestMode_NB = (Enum_EyeRestMode_NB)ModeValue;
                                        try
                                        {
                                            // The dictionary is found as in the Gamer branch. If
                                            // anything in the lookup throws, the catch clears both
                                            // visible texts, whereas the Gamer branch leaves them.
                                            ResourceDictionary m_ResourceDictionary = Application.Current.Resources.MergedDictionaries.Where(x => x.Source.OriginalString.Contains("pack://application:,,,/UC_True Color;Component/MultiLang/")).FirstOrDefault();
                                            // Each NB mode case sets the title and content text
                                            // and assigns the same strings as the automation Name
                                            // for screen readers. A mode with no case leaves them
                                            // as they were.
                                            switch (ModeValue)
                                            {
                                                case (int)Enum_NB_Type_Mode.sRGB:
                                                    ModeTitle.Text = m_ResourceDictionary["T_TC_Eyerest_NB_sRGB"].ToString();
                                                    ModeContent.Text = m_ResourceDictionary["sRGB_Content"].ToString();
                                                    ModeTitle.SetValue(AutomationProperties.NameProperty, (string)m_ResourceDictionary["T_TC_Eyerest_NB_sRGB"]);
                                                    ModeContent.SetValue(AutomationProperties.NameProperty, (string)m_ResourceDictionary["sRGB_Content"]);
                                                    break;
                                                case (int)Enum_NB_Type_Mode.Customize:
                                                    ModeTitle.Text = m_ResourceDictionary["T_TC_Eyerest_NB_Customize"].ToString();
                                                    ModeContent.Text = m_ResourceDictionary["Customize_Content"].ToString();
                                                    ModeTitle.SetValue(AutomationProperties.NameProperty, (string)m_ResourceDictionary["T_TC_Eyerest_NB_Customize"]);
                                                    ModeContent.SetValue(AutomationProperties.NameProperty, (string)m_ResourceDictionary["Customize_Content"]);
                                                    break;
                                                case (int)Enum_NB_Type_Mode.Gamer:
                                                    ModeTitle.Text = m_ResourceDictionary["T_TC_Eyerest_NB_Gamer"].ToString();
                                                    ModeContent.Text = m_ResourceDictionary["Gamer_Content"].ToString();
                                                    ModeTitle.SetValue(AutomationProperties.NameProperty, (string)m_ResourceDictionary["T_TC_Eyerest_NB_Gamer"]);
                                                    ModeContent.SetValue(AutomationProperties.NameProperty, (string)m_ResourceDictionary["Gamer_Content"]);
                                                    break;
                                                case (int)Enum_NB_Type_Mode.Movie:
                                                    ModeTitle.Text = m_ResourceDictionary["T_TC_Eyerest_NB_Movie"].ToString();
                                                    ModeContent.Text = m_ResourceDictionary["Movie_Content"].ToString();
                                                    ModeTitle.SetValue(AutomationProperties.NameProperty, (string)m_ResourceDictionary["T_TC_Eyerest_NB_Movie"]);
                                                    ModeContent.SetValue(AutomationProperties.NameProperty, (string)m_ResourceDictionary["Movie_Content"]);
                                                    break;
                                                case (int)Enum_NB_Type_Mode.Anti_blue:
                                                    ModeTitle.Text = m_ResourceDictionary["T_TC_Eyerest_NB_AntiBlue"].ToString();
                                                    ModeContent.Text = m_ResourceDictionary["Anti-blue_Content"].ToString();
                                                    ModeTitle.SetValue(AutomationProperties.NameProperty, (string)m_ResourceDictionary["T_TC_Eyerest_NB_AntiBlue"]);
                                                    ModeContent.SetValue(AutomationProperties.NameProperty, (string)m_ResourceDictionary["Anti-blue_Content"]);
                                                    break;
                                                case (int)Enum_NB_Type_Mode.Office:
                                                    ModeTitle.Text = m_ResourceDictionary["T_TC_Eyerest_NB_Office"].ToString();
                                                    ModeContent.Text = m_ResourceDictionary["Office_Content"].ToString();
                                                    ModeTitle.SetValue(AutomationProperties.NameProperty, (string)m_ResourceDictionary["T_TC_Eyerest_NB_Office"]);
                                                    ModeContent.SetValue(AutomationProperties.NameProperty, (string)m_ResourceDictionary["Office_Content"]);
                                                    break;
                                                case (int)Enum_NB_Type_Mode.AdobeRGB:
                                                    ModeTitle.Text = m_ResourceDictionary["T_TC_Eyerest_NB_AdobeRGB"].ToString();
                                                    ModeContent.Text = m_ResourceDictionary["AdobeRGB_Content"].ToString();
                                                    ModeTitle.SetValue(AutomationProperties.NameProperty, (string)m_ResourceDictionary["T_TC_Eyerest_NB_AdobeRGB"]);
                                                    ModeContent.SetValue(AutomationProperties.NameProperty, (string)m_ResourceDictionary["AdobeRGB_Content"]);
                                                    break;
                                                case (int)Enum_NB_Type_Mode.DCIP3:
                                                    ModeTitle.Text = m_ResourceDictionary["T_TC_Eyerest_NB_DCIP3"].ToString();
                                                    ModeContent.Text = m_ResourceDictionary["DCI-P3_Content"].ToString();
                                                    ModeTitle.SetValue(AutomationProperties.NameProperty, (string)m_ResourceDictionary["T_TC_Eyerest_NB_DCIP3"]);
                                                    ModeContent.SetValue(AutomationProperties.NameProperty, (string)m_ResourceDictionary["DCI-P3_Content"]);
                                                    break;
                                                case (int)Enum_NB_Type_Mode.DisplayP3:
                                                    ModeTitle.Text = m_ResourceDictionary["T_TC_Eyerest_NB_DisplayP3"].ToString();
                                                    ModeContent.Text = m_ResourceDictionary["Display P3_Content"].ToString();
                                                    ModeTitle.SetValue(AutomationProperties.NameProperty, (string)m_ResourceDictionary["T_TC_Eyerest_NB_DisplayP3"]);
                                                    ModeContent.SetValue(AutomationProperties.NameProperty, (string)m_ResourceDictionary["Display P3_Content"]);
                                                    break;
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            ModeTitle.Text = "";
                                            ModeContent.Text = "";
                                        }
                                        // The NB field gets the raw mode number, the same form the
                                        // Gamer branch wrote for NB.
                                        strSyncData += ModeValue.ToString();
                                    }
                                    else
                                    {
                                        // Other displays read their stored mode directly, with no
                                        // Temp_ backup or -1 check, and the raw number becomes the
                                        // field.
                                        ModeValue = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "EyeRestMode_" + UC_DetectedMonitorList[strSyncData_pair_index - 1]);
                                        DataCenter.CurEyeRestMode_Others = (Enum_EyeRestMode_Others)ModeValue;
                                        strSyncData += ModeValue.ToString();
                                    }
                                }
                                else if (UC_DetectedMonitorList[strSyncData_pair_index - 1].Contains("PELRAVEL"))
                                {
                                    // Same restore as the vendor path above, used when the first
                                    // monitor entry is not NB.
                                    try
                                    {
                                        ModeValue = Convert.ToInt16(C_Registry.GetKeyValue("Component\\True Color\\Data", "Temp_EyeRestMode_" + UC_DetectedMonitorList[strSyncData_pair_index - 1]));
                                    }
                                    catch
                                    {
                                        ModeValue = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "EyeRestMode_" + UC_DetectedMonitorList[strSyncData_pair_index - 1]);
                                    }
                                    if (ModeValue == (-1))
                                        ModeValue = 0;
                                    // As above, the last vendor display restored decides
                                    // CurEyeRestMode_GamingOSD.
                                    DataCenter.CurEyeRestMode_GamingOSD = (Enum_EyeRestMode_MNT)ModeValue;
                                    bool bSupport = false;
                                    for (int i = 0; i < SupportStyleList[strSyncData_pair_index - 1].Count; i++)
                                    {
                                        if (SupportStyleList[strSyncData_pair_index - 1][i] == DataCenter.CurEyeRestMode_GamingOSD.ToString())
                                        {
                                            bSupport = true;
                                            // ListRadioButton_MNT is indexed by the style
                                            // position, which assumes the buttons follow
                                            // SupportStyleList order for this monitor.
                                            ListRadioButton_MNT[i].IsChecked = true;
                                            strSyncData += (i + 1).ToString();
                                        }
                                    }
                                    if (!bSupport)
                                    {
                                        strSyncData += ModeValue.ToString();
                                    }

                                    // Same selected-monitor gate as in the NB-first path.
                                    if (UC_DetectedMonitorList[CurrentMonitorIndex].IndexOf("_Creator") == -1 && (
                                        UC_DetectedMonitorList[CurrentMonitorIndex].Contains("PELRAVEL MA") 
                                        || UC_DetectedMonitorList[CurrentMonitorIndex].Contains("PELRAVEL MP") 
                                        || UC_DetectedMonitorList[CurrentMonitorIndex].Contains("PELRAVEL ME")))
                                    {
                                        try
                                        {
                                            Int32 nProductID = Convert.ToInt32(UC_DetectedMonitorList[strSyncData_pair_index - 1].Split(
                                                '#')[1]);
                                            SetMonitorModeByIndex(nProductID, ModeValue, (int)Enum_Mode_Status.Local_Mode);
                                        }
                                        catch
                                        {

                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The rebuilt string replaces the stored one before the radio buttons are
                    // updated.
                    SetCurrentMode_SyncData(strSyncData);

                    // Checks the Sync button whose Tag equals CurEyeRestMode_Sync, or the first
                    // button when none matches.
                    if (Type_Sync_MNT.Visibility == Visibility.Visible) //MNT ONLY
                    {
                        bool bSupport = false;

                        for (int i = 0; i < ListRadioButton_Sync.Count; i++)
                        {
                            if (Convert.ToInt16(ListRadioButton_Sync[i].Tag) == (int)DataCenter.CurEyeRestMode_Sync)
                            {
                                ListRadioButton_Sync[i].IsChecked = true;
                                bSupport = true;
                                break;
                            }
                        }

                        if (!bSupport)
                            ListRadioButton_Sync[0].IsChecked = true;
                    }

                    // Second pass over the monitors, resending modes and aligning the radio
                    // buttons with the values restored above.
                    for (int i = 0; i < UC_DetectedMonitorList.Count; i++)
                    {
                        if (UC_DetectedMonitorList[i].Contains("NB"))
                        {
                            // Resends the restored NB mode with true as the last argument, then
                            // checks the matching NB button or the first one.
                            SendData_NB(DataCenter.CurEyeRestMode_NB, "NB", true);

                            bool bSupport = false;
                            for (int j = 0; j < ListRadioButton_NB.Count; j++)
                            {
                                if (Convert.ToInt16(ListRadioButton_NB[j].Tag) == (int)DataCenter.CurEyeRestMode_NB)
                                {
                                    ListRadioButton_NB[j].IsChecked = true;
                                    bSupport = true;
                                    break;
                                }
                            }

                            if (!bSupport)
                                ListRadioButton_NB[0].IsChecked = true;
                        }
                        else if (UC_DetectedMonitorList[i].Contains("PELRAVEL"))
                        {
                            // Matches any M model, a wider test than the MA, MP and ME check used
                            // for the device calls.
                            if (UC_DetectedMonitorList[i].Contains("PELRAVEL M"))
                            {
                                // When sendMonitorCmd is null, the MNT buttons are left untouched.
                                if (sendMonitorCmd != null)
                                {
                                    bool bSupport = false;
                                    for (int j = 0; j < ListRadioButton_MNT.Count; j++)
                                    {
                                        // Matches on CurEyeRestMode_GamingOSD, which holds the
                                        // mode of the last vendor display restored above.
                                        if (Convert.ToInt16(ListRadioButton_MNT[j].Tag) == (int)DataCenter.CurEyeRestMode_GamingOSD)
                                        {
                                            ListRadioButton_MNT[j].IsChecked = true;
                                            // Calls the click handler directly with a null event
                                            // argument so its mode logic runs, then writes the
                                            // button's Tag value to the display's registry key.
                                            RadioButton_EyeRestMode_MNT_Click(ListRadioButton_MNT[j], null);

                                            SetAPI_CMD_Set_Data_DWord("EyeRestMode_" + UC_DetectedMonitorList[i]
                                                + ";" + Convert.ToInt16(ListRadioButton_MNT[j].Tag).ToString());

                                            bSupport = true;
                                            break;
                                        }
                                    }

                                    // When no Tag matches, the first button is checked without
                                    // calling the click handler or writing the registry.
                                    if (!bSupport)
                                        ListRadioButton_MNT[0].IsChecked = true;
                                }
                            }
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Only a new page runs the full setup. Otherwise the existing CurEyeRestMode is simply
        /// reflected in the mode radio buttons.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (bNewPage)
            {
                // The saved index is read before the buttons are rebuilt.
                Int32 MonitorIndex = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "MonitorIndex_UC");
                InitialFunctionStackBtnArray();
                ChangeZone(StackButtonArray);
                CompareSupportModel();
                CompareAll();

                // Sync-all is restored only when the AllSync control is visible. Otherwise 99
                // falls to the range check below and, with fewer than 100 monitors, becomes 0.
                if ((MonitorIndex == 99) && (AllSync.Visibility == Visibility.Visible)) //SyncAll
                {
                    this.AllSync.IsChecked = true;
                    AllSync_Checked(true);
                }
                else
                {
                    // A missing index (-1), or one past the end of the list, falls back to 0; for
                    // example, index 3 with two monitors gives 0.
                    if (MonitorIndex == -1 || ((MonitorIndex > 0) && (MonitorIndex > (UC_DetectedMonitorList.Count - 1))))
                        MonitorIndex = 0;

                    // AllSync is cleared and its handler run with false before a single monitor
                    // button is clicked.
                    AllSync.IsChecked = false;
                    AllSync_Checked(false);

                    // The saved monitor's button is passed to its click handler with null event
                    // args, so the same code as a user click runs.
                    if (StackButtonArray[MonitorIndex] != null)
                        stack_button_Click(StackButtonArray[MonitorIndex].stack_button, null);
                }

                // Two platform values hide the title image and two show it; any other platform
                // leaves its visibility unchanged.
                switch (DataCenter.PlatformInfo.UI_Platform)
                {
                    case (int)Enum_UI_Platform.Alpine_Ridge:
                        this.EVA_Title_Image.Visibility = Visibility.Hidden;
                        break;
                    case (int)Enum_UI_Platform.Titan_Ridge:
                        this.EVA_Title_Image.Visibility = Visibility.Hidden;
                        break;
                    case (int)Enum_UI_Platform.EVA:
                        this.EVA_Title_Image.Visibility = Visibility.Visible;
                        break;
                    case (int)Enum_UI_Platform.EVA_SKU2:
                        this.EVA_Title_Image.Visibility = Visibility.Visible;
                        break;
                }

                // Logged only on the new-page path.
                Log.LibLogWriter("UserControlLoaded End", false);
            }
            else
            {
                // Any mode value without its own case checks Mode_Default.
                switch (DataCenter.CurEyeRestMode)
                {
                    case Enum_EyeRestMode.EyeRest:
                        Mode_EyeRest.IsChecked = true;
                        break;
                    case Enum_EyeRestMode.Game:
                        Mode_Game.IsChecked = true;
                        break;
                    case Enum_EyeRestMode.Movie:
                        Mode_Movie.IsChecked = true;
                        break;
                    case Enum_EyeRestMode.Customize:
                        Mode_Customize.IsChecked = true;
                        break;
                    default:
                        Mode_Default.IsChecked = true;
                        break;
                }
            }
        }
    }
}
