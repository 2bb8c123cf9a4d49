/*
 * Two WMI event handlers react to registry changes by re-applying eye-rest display modes to the
 * detected monitors and refreshing the mode buttons. The auto-mode handler reads AutoMode_UI. A
 * value of 1 switches each monitor to its game mode, and any other value restores each monitor's
 * saved mode. Both paths rebuild the semicolon-separated current-mode string and store it through
 * SetCurrentMode_SyncData. The list handler reloads the monitor list and restores the selected
 * monitor's screen, then re-sends saved modes to notebook and brand monitors. Both share
 * UC_DetectedMonitorList with its parallel SupportStyleList, CurrentMonitorIndex, the DataCenter
 * mode fields, JSON_Bytes and isBusy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Management;
using System.Runtime.ExceptionServices;
using System.Security;
using CS_CommonAPI;
using Microsoft.Win32;
using System.Threading;
using System.Diagnostics.Eventing.Reader;
using System.Windows.Threading;

namespace UC_True_Color {
    public partial class UC_MainEntry : UserControl {
        #region 
        /// <summary>
        /// Runs on the watcher's thread. It leaves without touching any state when the Data key is
        /// missing, when reading AutoMode_UI throws, or when the value is -1. Only the value 1
        /// selects the game path. Any other number, such as 0 or 2, selects the desktop path.
        /// </summary>
        internal void AuoMode_EventWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            //Monitor registry changes, execute corresponding ui function according to registry change
            if (!CS_CommonAPI.C_Registry.IsKeyExist("Component\\True Color\\Data"))
            {
                return;
            }
            // -1 is both the starting value and the value that ends the handler, so a registry
            // read that yields -1 counts as "no auto-mode request".
            int Reg_AutoMode = -1;
            try
            {
                Reg_AutoMode = CS_CommonAPI.C_Registry.GetKeyIntValue("Component\\True Color\\Data", "AutoMode_UI");
            }
            catch 
            {
                return;
            }
            if (Reg_AutoMode == -1) 
            {
                return;
            }
            // The flag stays false for the whole update. Dispatcher.Invoke is synchronous, so the
            // flag is set back to true only after the UI block below has finished, or has thrown.
            this.bCurrentModeChange = false;
            // Response update UI in main thread
            try
            {
            // Exceptions thrown inside the UI block are not caught here. They come back through
            // Dispatcher.Invoke to the watcher thread after the finally block has run.
            this.Dispatcher.Invoke(new Action(() =>
            {
                // The current-mode string holds one semicolon-separated field for the sync mode,
                // then one field per detected monitor. Monitor i in UC_DetectedMonitorList owns
                // field i+1, so "3;1;2" gives sync "3", monitor 0 "1" and monitor 1 "2". The
                // writes to ModeSetting[i + 1] below need at least Count+1 fields.
                String SyncMode_Enum = C_Registry.GetExternKeyValue("SOFTWARE\\Wow6432Node\\PELRAVEL\\PELRAVEL Center\\SyncData", "CurrentMode");
                // PromoteMode is read once before any driver write. Each other-monitor write
                // compares a fresh read against this snapshot to decide whether to send the auto
                // on/off command.
                int RegPromoteMode = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "PromoteMode");
                // Split always returns at least one element. An empty registry string gives a
                // single "" field, which is why field 0 is tested against "" below.
                String[] ModeSetting = SyncMode_Enum.Split(new Char[] { ';' });
                // In the game path, the else-if chain updates only the first visible panel,
                // checked in the order Others, GamingOSD, NB, Sync. The driver loop that follows
                // then covers every detected monitor, whichever panel is visible.
                if (Reg_AutoMode == 1)
                { //Gaming Mode
                    #region Gaming Mode Change UI-Dispaly

                    {//Change To Gaming UI
                        //1.Others UI
                        if (this.Type_Others.Visibility == Visibility.Visible)
                        {
                            // The eye-rest slider belongs only to the EyeRest mode, so choosing
                            // Game also collapses it.
                            DataCenter.CurEyeRestMode_Others = Enum_EyeRestMode_Others.Game;
                            this.Mode_Others_Game.IsChecked = true;
                            this.EyeRest_Slider_Border.Visibility = Visibility.Collapsed;
                        }

                        //2.GamingOSD UI
                        else if (this.Type_GamingOSD.Visibility == Visibility.Visible)
                        {// Put it after others ui adaptation prevent others mode becomes Default mode.
                            // Only selected monitors whose names contain one of the three model
                            // substrings get their GamingOSD buttons moved. For any other brand
                            // name the visible panel stays as it is.
                            if (UC_DetectedMonitorList[CurrentMonitorIndex].Contains("PELRAVEL MA") || UC_DetectedMonitorList[CurrentMonitorIndex].Contains("PELRAVEL MP") || UC_DetectedMonitorList[CurrentMonitorIndex].Contains("PELRAVEL ME"))
                            {
                                DataCenter.CurEyeRestMode_GamingOSD = Enum_EyeRestMode_MNT.Gamer;
                                bool _Success_Checked = false;
                                // Each button's Tag holds the numeric enum value. Convert.ToInt16
                                // throws on a Tag that is not numeric, and that exception leaves
                                // the whole UI block. The first match wins.
                                for (int i = 0; i < this.ListRadioButton_MNT.Count; i++)
                                {
                                    if (System.Convert.ToInt16(this.ListRadioButton_MNT[i].Tag) == (int)DataCenter.CurEyeRestMode_GamingOSD)
                                    {
                                        this.ListRadioButton_MNT[i].IsChecked = true;
                                        _Success_Checked = true;
                                        break;
                                    }
                                }
                                // When no Tag matches, the first button is checked instead. This
                                // indexes element 0, so it needs a non-empty button list.
                                if (!_Success_Checked)
                                {//After confirming that the support set Standard
                                    ListRadioButton_MNT[0].IsChecked = true;
                                }
                            }
                        }

                        //3.NB UI
                        else if (this.Type_NB.Visibility == Visibility.Visible)
                        {// Put it after others ui adaptation prevent others mode becomes Default mode.
                            // The mode is set to Gamer before the search, so the NB panel and
                            // DataCenter agree even when the fallback button is checked.
                            DataCenter.CurEyeRestMode_NB = Enum_EyeRestMode_NB.Gamer;
                            bool _Success_Checked = false;
                            for (int i = 0; i < this.ListRadioButton_NB.Count; i++)
                            {
                                if (System.Convert.ToInt16(this.ListRadioButton_NB[i].Tag) == (int)DataCenter.CurEyeRestMode_NB)
                                {
                                    this.ListRadioButton_NB[i].IsChecked = true;
                                    _Success_Checked = true;
                                    break;
                                }
                            }
                            if (!_Success_Checked)
                            {//After confirming that the support set Standard
                                ListRadioButton_NB[0].IsChecked = true;
                            }
                        }

                        //4.Sync UI
                        else if (this.Type_Sync_MNT.Visibility == Visibility.Visible)
                        {
                            // Unlike the other panels, Sync has no fallback. If no Tag matches,
                            // every Sync button keeps its state.
                            DataCenter.CurEyeRestMode_Sync = Enum_EyeRestMode_MNT.Gamer;

                            for (Int32 i = 0; i < this.ListRadioButton_Sync.Count; i++)
                            {
                                if (System.Convert.ToInt16(this.ListRadioButton_Sync[i].Tag) == (int)DataCenter.CurEyeRestMode_Sync)
                                {
                                    this.ListRadioButton_Sync[i].IsChecked = true;
                                    break;
                                }
                            }
                        }
                    }
                    #endregion

                    #region Modify the mode and write into the driver
                    // Each monitor is classified by name substrings. A name containing "NB" is
                    // handled as a notebook even if it also contains the brand name, because that
                    // test comes first.
                    for (Int32 i = 0; i < this.UC_DetectedMonitorList.Count; i++)
                    {
                        if (UC_DetectedMonitorList[i].Contains("NB"))
                        { //Operation NB 
                            // Notebook fields store the raw enum number. Brand fields store a
                            // 1-based position in the monitor's support list, so the two encodings
                            // differ inside one string.
                            ModeSetting[i + 1] = System.Convert.ToInt16(Enum_EyeRestMode_NB.Gamer).ToString();
                            SendData_NB(Enum_EyeRestMode_NB.Gamer, "NB", false);
                        }
                        else if (UC_DetectedMonitorList[i].Contains("PELRAVEL"))
                        { //Only MP,ME,MA support mode change.MS just support display calibration.
                            if (UC_DetectedMonitorList[i].Contains("PELRAVEL MA") || UC_DetectedMonitorList[i].Contains("PELRAVEL MP") || UC_DetectedMonitorList[i].Contains("PELRAVEL ME"))
                            {
                                // SupportStyleList[i] lists the mode names the monitor supports,
                                // in display order. With ["Standard","Gamer"], Gamer is at j=1 and
                                // the field becomes "2". If Gamer is not listed, nothing is sent
                                // and the field keeps its old value.
                                for (int j = 0; j < SupportStyleList[i].Count; j++)
                                {
                                    if (SupportStyleList[i][j] == Enum_EyeRestMode_MNT.Gamer.ToString())
                                    {
                                        ModeSetting[i + 1] = (j + 1).ToString();
                                        SendData_GamingOSD(Enum_EyeRestMode_MNT.Gamer, i, false);

                                        if (UC_DetectedMonitorList[i].Contains("PELRAVEL"))
                                        {
                                            int _monitorIndex = 0;
                                            // Note that ToUInt16 throws on text that is not
                                            // numeric, and here no try block surrounds it, so the
                                            // exception leaves the UI block.
                                            if (UC_DetectedMonitorList[i].IndexOf("#") != -1)
                                            {
                                                // The digits after '#' in the monitor name are used
                                                // as the device index, so "PELRAVEL MP#2" gives 2.
                                                // Without a '#', index 0 is used. Convert.ToUInt16
                                                // throws on text that is not numeric.
                                                _monitorIndex = System.Convert.ToUInt16(UC_DetectedMonitorList[i].Split(new char[] { '#' })[1]);
                                            }

                                            // Polls isBusy up to 150 times at 20 ms, so it waits
                                            // about 3 seconds at most. After the limit it goes on
                                            // even if isBusy is still true.
                                            int _timeout = 0;
                                            while (isBusy && _timeout++ < 150)
                                            {
                                                Thread.Sleep(20);
                                            }

                                            // Names carrying this suffix skip the saved copy and
                                            // the hardware write, although their field and
                                            // SendData_GamingOSD above have already been updated.
                                            if (UC_DetectedMonitorList[i].IndexOf("_Creator") == -1)
                                            {
                                                // Before switching to Gamer, the monitor's current
                                                // mode is sent under a Temp_EyeRestMode_<name> item.
                                                // The desktop branch reads values with that same
                                                // Temp_ name when it restores modes.
                                                int eyeRestMode = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "EyeRestMode_" + UC_DetectedMonitorList[i]);
                                                JSON_Bytes = Encoding.UTF8.GetBytes(string.Format("Temp_EyeRestMode_{0};{1}", UC_DetectedMonitorList[i], eyeRestMode));
                                                // Byte 0 of the command buffer is left in place and
                                                // the UTF-8 payload goes from offset 1. Array.Resize
                                                // keeps the leading bytes, so the buffer grows or
                                                // shrinks to exactly 1 + payload length.
                                                Array.Resize(ref DataCenter.CMD_Set_Temp_Monitor_Mode, 1 + JSON_Bytes.Length);
                                                Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Set_Temp_Monitor_Mode, 1, JSON_Bytes.Length);
                                                C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Set_Temp_Monitor_Mode);

                                                //PELRAVEL TrueColor Applicatoin Dll - SetMonitorModeByIndex
                                                SetMonitorModeByIndex(_monitorIndex, Convert.ToInt16(Enum_EyeRestMode_MNT.Gamer), 3);
                                                // The driver item has the form
                                                // "EyeRestMode_<name>;<number>", where the number is
                                                // the numeric Gamer enum value, not the support-list
                                                // position stored in ModeSetting.
                                                DataCenter.MainEntry.SetAPI_CMD_Set_Data_DWord($"EyeRestMode_{DataCenter.MainEntry.UC_DetectedMonitorList[i]};{System.Convert.ToInt16(Enum_EyeRestMode_MNT.Gamer)}");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        { //Others Monitors
                          //UC apply - When the driver proceeds to apply, the register is rewritten.
                            
                            try 
                            {
                                // As with brand monitors, the mode read here is saved as the Temp_
                                // copy before the Game value replaces it.
                                int RegValue = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "EyeRestMode_" + UC_DetectedMonitorList[i]);
                                JSON_Bytes = Encoding.UTF8.GetBytes(string.Format("Temp_EyeRestMode_{0};{1}", UC_DetectedMonitorList[i], RegValue));
                                Array.Resize(ref DataCenter.CMD_Set_Temp_Monitor_Mode, 1 + JSON_Bytes.Length);
                                Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Set_Temp_Monitor_Mode, 1, JSON_Bytes.Length);
                                C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Set_Temp_Monitor_Mode);

                                //Write to the driver
                                DataCenter.MainEntry.SetAPI_CMD_Set_Data_DWord($"EyeRestMode_{DataCenter.MainEntry.UC_DetectedMonitorList[i]};{System.Convert.ToInt16(Enum_EyeRestMode_Others.Game)}");
                                // The field changes only after the driver item has been sent. If
                                // any call in this block throws, the catch below swallows the
                                // exception, the remaining steps for this monitor are skipped, and
                                // the loop moves on to the next monitor.
                                ModeSetting[i + 1] = System.Convert.ToInt16(Enum_EyeRestMode_Others.Game).ToString();

                                // Both index items point the driver at monitor i, so
                                // SendData_Others below applies to this monitor. After the loop
                                // they are pointed back at CurrentMonitorIndex.
                                SetAPI_CMD_Set_Data_DWord("MonitorIndex_UC;" + i);
                                SetAPI_CMD_Set_Data_DWord("MonitorIndex_API;" + i);
                                
                                var RegPromoteMode_New = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "PromoteMode");
                                // A change in PromoteMode since the snapshot means the writes
                                // above altered it, and only then is the auto-on command sent.
                                if (RegPromoteMode_New != RegPromoteMode)
                                {
                                    C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Set_AutoOn_Mode);
                                }
                                SendData_Others(Enum_EyeRestMode_Others.Game, false);
                            }
                            catch (Exception) 
                            {
                                //Do nothing, prevent other driver write failed
                            }
                        }
                    }
                    #endregion

                    //UI need write back after driver write, set back to original monitor

                    SetAPI_CMD_Set_Data_DWord("MonitorIndex_UC;" + CurrentMonitorIndex);
                    SetAPI_CMD_Set_Data_DWord("MonitorIndex_API;" + CurrentMonitorIndex);

                    // The string is rebuilt from nothing, one field per ModeSetting element, so
                    // the field count always matches the string that was read.
                    SyncMode_Enum = "";
                    for (int s = 0; s < ModeSetting.Length; s++)
                    {
                        if (s == 0)
                        {
                            // When field 0 is empty, nothing is appended for it, and the rebuilt
                            // string starts with ";".
                            if (ModeSetting[s] != "")
                            {
                                bool _bSuccess_SyncMode = false;
                                // There is no break, so every position named Gamer is appended as
                                // its 1-based number. With ["Standard","Gamer"] the sync field is
                                // "2".
                                for (int i = 0; i < this.SyncStyleArray.Count; i++)
                                {
                                    if (this.SyncStyleArray[i] == "Gamer")
                                    {
                                        _bSuccess_SyncMode = true;
                                        SyncMode_Enum += (i + 1).ToString();
                                    }
                                }
                                if (!_bSuccess_SyncMode)
                                {//没有確認到支援隨動模式，所以顯示原始值
                                    // Falls back to the field as read, passed through
                                    // Convert.ToInt16. For example "03" becomes "3", and text that
                                    // is not numeric throws.
                                    SyncMode_Enum = Convert.ToInt16(ModeSetting[s]).ToString();
                                }
                            }
                        }
                        else
                        {
                            SyncMode_Enum += ";";
                            // Brand names containing the M prefix get the position of Gamer. Other
                            // brand names keep their old field, NB uses the position of Gamer, and
                            // other monitors use the position of Game. If the name is not found,
                            // the field stays empty after its ";".
                            if (UC_DetectedMonitorList[s - 1].Contains("PELRAVEL"))
                            {
                                if (UC_DetectedMonitorList[s - 1].Contains("PELRAVEL M"))
                                {
                                    for (int i = 0; i < this.SupportStyleList[s - 1].Count; i++)
                                    {
                                        if (this.SupportStyleList[s - 1][i] == "Gamer")
                                        {
                                            SyncMode_Enum += (i + 1).ToString();
                                        }
                                    }
                                }
                                else
                                {// PELRAVEL_OLD monitors does not support mode swich
                                    // Brand monitors whose names do not contain "PELRAVEL M" keep
                                    // their existing field unchanged.
                                    SyncMode_Enum += ModeSetting[s].ToString();
                                }
                            }
                            else if (UC_DetectedMonitorList[s - 1].Contains("NB"))
                            {
                                for (int i = 0; i < this.SupportStyleList[s - 1].Count; i++)
                                {
                                    if (this.SupportStyleList[s - 1][i] == "Gamer")
                                    {
                                        SyncMode_Enum += (i + 1).ToString();
                                    }
                                }
                            }
                            else
                            {
                                // Other monitors name their game mode "Game", not "Gamer",
                                // matching Enum_EyeRestMode_Others.
                                for (int i = 0; i < this.SupportStyleList[s - 1].Count; i++)
                                {
                                    if (this.SupportStyleList[s - 1][i] == "Game")
                                    {
                                        SyncMode_Enum += (i + 1).ToString();
                                    }
                                }
                            }
                        }
                    }
                    // The rebuilt string is stored only after all driver writes and the index
                    // restore have run.
                    SetCurrentMode_SyncData(SyncMode_Enum);
                }
                else
                { //* 桌面模式

                    #region Modify the mode and write into the driver
                    // In the desktop path, each field is rebuilt from stored per-monitor values
                    // instead of from the string just read. ModeSetting is used only to count the
                    // fields and to test whether field 0 is empty.
                    SyncMode_Enum = "";
                    for (Int32 i = 0; i < ModeSetting.Length; i++)
                    {
                        if (i == 0)
                        {
                            if (ModeSetting[i] != "")
                            {
                                // EyeRestMode_Sync holds a numeric MNT enum value, and -1 means it
                                // was never set.
                                int SyncIndex = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "EyeRestMode_Sync");
                                if (this.SyncStyleArray.Count > 0)
                                {
                                    if (SyncIndex == -1)
                                    {
                                        // When no sync mode is stored, the first supported sync
                                        // style is matched by name against the enum values 0 to
                                        // 13. On a match, "1" is appended, because int + string
                                        // concatenates, and SyncIndex takes that enum value. With
                                        // no match, SyncIndex stays -1.
                                        for (int j = 0; j < 14; j++)
                                        {
                                            if (this.SyncStyleArray[0] == ((Enum_EyeRestMode_MNT)j).ToString())
                                            {
                                                SyncMode_Enum += 1;
                                                SyncIndex = j;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // This appends the 1-based position of the stored mode in
                                        // SyncStyleArray. If the stored mode is Gamer and the
                                        // array is ["Standard","Gamer"], "2" is appended.
                                        for (Int32 j = 0; j < this.SyncStyleArray.Count; j++)
                                        {
                                            if (this.SyncStyleArray[j] == ((Enum_EyeRestMode_MNT)SyncIndex).ToString())
                                            {
                                                SyncMode_Enum += (j + 1).ToString();
                                            }
                                        }
                                    }
                                    // The cast is unchecked, so a SyncIndex of -1 or an unknown
                                    // number is stored as is.
                                    DataCenter.CurEyeRestMode_Sync = (Enum_EyeRestMode_MNT)SyncIndex;
                                }
                                // With an empty support array, or when no position matched, the
                                // field falls back to the raw enum number. That can be "-1".
                                if (SyncMode_Enum == "")
                                {//没有確認到支援隨動模式，所以顯示原始值
                                    SyncMode_Enum = SyncIndex.ToString();
                                }
                            }
                        }
                        else
                        {
                            SyncMode_Enum += ";";
                            if (this.UC_DetectedMonitorList.Count > 0)
                            {
                                // The choice of block depends only on whether the first detected
                                // monitor is named exactly "NB". That single test decides the
                                // branch for every field.
                                if (this.UC_DetectedMonitorList[0] == "NB")
                                { //Old Mode Monitors
                                    if (UC_DetectedMonitorList[i - 1].Contains("PELRAVEL"))
                                    {
                                        // A stored -1 is treated as enum value 0 for both the
                                        // button state and the hardware write.
                                        int MNT_NOW = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "EyeRestMode_" + UC_DetectedMonitorList[i - 1]);
                                        if (MNT_NOW == -1)
                                        {
                                            MNT_NOW = 0;
                                        }
                                        DataCenter.CurEyeRestMode_GamingOSD = (Enum_EyeRestMode_MNT)MNT_NOW;

                                        //Check the current Gaming using mode is exist in the support list, if not using standard first mode
                                        bool _bSuccess_Mode = false;
                                        // The field gets the 1-based position of the stored mode's
                                        // name in the support list. If the name is missing, the
                                        // raw number is written instead.
                                        for (Int32 j = 0; j < SupportStyleList[i - 1].Count; j++)
                                        {
                                            if (SupportStyleList[i - 1][j] == DataCenter.CurEyeRestMode_GamingOSD.ToString())
                                            {
                                                _bSuccess_Mode = true;
                                                SyncMode_Enum += (j + 1).ToString();
                                            }
                                        }
                                        if (!_bSuccess_Mode)
                                        {
                                            SyncMode_Enum += (MNT_NOW).ToString();
                                        }
                                        #region PELRAVEL MA,MP,ME Apply Mode When AP Start
                                        if (UC_DetectedMonitorList[i - 1].IndexOf("_Creator") == -1)//Only Except Creator Monitors which have MFT issue
                                        {
                                            if (
                                                    (UC_DetectedMonitorList[i - 1].Contains("PELRAVEL MA") ||
                                                     UC_DetectedMonitorList[i - 1].Contains("PELRAVEL MP") ||
                                                     UC_DetectedMonitorList[i - 1].Contains("PELRAVEL ME"))
                                                 )
                                            {
                                                try
                                                {
                                                    // A name without '#' makes [1] throw
                                                    // IndexOutOfRangeException. The catch then skips the
                                                    // hardware write for that monitor, and no error is
                                                    // shown.
                                                    int MonitorIndex = System.Convert.ToInt32(UC_DetectedMonitorList[i - 1].Split(new char[] { '#' })[1]);
                                                    SetMonitorModeByIndex(MonitorIndex, MNT_NOW, 3);//LED MNT OLD Mode Monitor Only Can setting the mode when AP start
                                                }
                                                catch { /* exception */ }
                                            }
                                        }
                                        #endregion//PELRAVEL MA,MP,ME Apply Mode When AP Start
                                    }
                                    else if (UC_DetectedMonitorList[i - 1].Contains("NB"))
                                    { //NB
                                        // Unlike the brand path, -1 is not replaced here. It is
                                        // cast and written unchanged.
                                        int MNT_NOW = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "EyeRestMode_NB");
                                        DataCenter.CurEyeRestMode_NB = (Enum_EyeRestMode_NB)MNT_NOW;
                                        SyncMode_Enum += MNT_NOW.ToString();
                                    }
                                    else
                                    {
                                        int Others_Now = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "EyeRestMode_" + UC_DetectedMonitorList[i - 1]);
                                        DataCenter.CurEyeRestMode_Others = (Enum_EyeRestMode_Others)Others_Now;
                                        SyncMode_Enum += Others_Now.ToString();
                                    }
                                }
                                else if (UC_DetectedMonitorList[i - 1].Contains("PELRAVEL"))
                                {//*桌面模式且當前NB機種為New Mode
                                    //TemporarilySaved old mode when startup
                                    int MNT_NOW = System.Convert.ToInt16(C_Registry.GetKeyValue("Component\\True Color\\Data", "Temp_EyeRestMode_" + UC_DetectedMonitorList[i - 1]));
                                    // The value read just above is the Temp_ copy taken before the
                                    // game switch, so leaving game mode restores the earlier mode.
                                    // -1 becomes 0.
                                    if (MNT_NOW == -1)
                                    {
                                        MNT_NOW = 0;
                                    }
                                    DataCenter.CurEyeRestMode_GamingOSD = (Enum_EyeRestMode_MNT)MNT_NOW;
                                    //ModeMNT_GamingOSD button
                                    bool _bSuccess_Mode = false;
                                    for (int j = 0; j < SupportStyleList[i - 1].Count; j++)
                                    {
                                        if (SupportStyleList[i - 1][j] == DataCenter.CurEyeRestMode_GamingOSD.ToString())
                                        {
                                            _bSuccess_Mode = true;
                                            // The support-list position j is also used as the
                                            // index into ListRadioButton_MNT, so the buttons must
                                            // follow the support-list order. The click handler is
                                            // then called for monitor i-1 to update the driver.
                                            this.ListRadioButton_MNT[j].IsChecked = true;
                                            RadioButton_EyeRestMode_MNT_Click_GameMode(this.ListRadioButton_MNT[j], i - 1);//For updating driver which can't get from other source
                                            SyncMode_Enum += (j + 1).ToString();
                                        }
                                    }
                                    if (!_bSuccess_Mode)
                                    {
                                        SyncMode_Enum += (MNT_NOW).ToString();
                                    }
                                    #region PELRAVEL MA,MP,ME Apply Mode When AP Start
                                    if (UC_DetectedMonitorList[i - 1].IndexOf("_Creator") == -1)//Only Except Creator Monitors which have MFT issue
                                    {
                                        if (
                                            (UC_DetectedMonitorList[i - 1].Contains("PELRAVEL MA") ||
                                             UC_DetectedMonitorList[i - 1].Contains("PELRAVEL MP") ||
                                             UC_DetectedMonitorList[i - 1].Contains("PELRAVEL ME"))
                                         )
                                        {
                                            try
                                            {
                                                int MonitorIndex = System.Convert.ToInt32(UC_DetectedMonitorList[i - 1].Split(new char[] { '#' })[1]);
                                                // The condition is never true, so this waits the
                                                // full 1000 ms on the UI thread before the hardware
                                                // write.
                                                SpinWait.SpinUntil(() => false, 1000);
                                                SetMonitorModeByIndex(MonitorIndex, MNT_NOW, 3);//LED MNT OLD Mode Monitor Only Can setting the mode when AP start
                                            }
                                            catch { /* exception */ }
                                        }
                                    }
                                    #endregion//PELRAVEL MA,MP,ME Apply Mode When AP Start
                                }
                                else if (UC_DetectedMonitorList[i - 1].Contains("NB"))
                                { //NB
                                    int MNT_NOW = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "EyeRestMode_NB");
                                    //ModeNB
                                    DataCenter.CurEyeRestMode_NB = (Enum_EyeRestMode_NB)MNT_NOW;
                                    SyncMode_Enum += MNT_NOW.ToString();
                                }
                                else
                                {//*桌面模式且當前OTHERS機種
                                    //StartUp need apply other monitor mode.
                                    try
                                    {
                                        // The Temp_ copy is converted to short. A -1 (never saved)
                                        // becomes Default, and a value outside the short range
                                        // throws into the catch.
                                        short RegValue = System.Convert.ToInt16(C_Registry.GetKeyIntValue("Component\\True Color\\Data", "Temp_EyeRestMode_" + UC_DetectedMonitorList[i - 1]));
                                        if (RegValue.Equals(-1))
                                        {
                                            RegValue = (short)Enum_EyeRestMode_Others.Default;
                                        }
                                        // The restored value is sent as the driver item first.
                                        // Then both index items are pointed at monitor i-1, and
                                        // SendData_Others writes it.
                                        DataCenter.MainEntry.SetAPI_CMD_Set_Data_DWord($"EyeRestMode_{UC_DetectedMonitorList[i - 1]};{RegValue}");

                                        this.SetAPI_CMD_Set_Data_DWord("MonitorIndex_UC;" + (i - 1)); //*Set switch mode
                                        this.SetAPI_CMD_Set_Data_DWord("MonitorIndex_API;" + (i - 1));//*Set switch mode

                                        var RegPromoteMode_New = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "PromoteMode");
                                        if (!RegPromoteMode_New.Equals(RegPromoteMode))
                                        {
                                            // Mirrors the game branch, but sends the auto-off
                                            // command when PromoteMode changed.
                                            C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Set_AutoOff_Mode);
                                        }
                                        // Only the selected monitor's value goes to DataCenter, so
                                        // the Others buttons updated later show the selected
                                        // monitor's mode.
                                        if ((i - 1) == this.CurrentMonitorIndex)
                                        {
                                            DataCenter.CurEyeRestMode_Others = (Enum_EyeRestMode_Others)RegValue;

                                        }

                                        SendData_Others((Enum_EyeRestMode_Others)RegValue, false);

                                        // The field is appended only when every step succeeded. If
                                        // one fails, the field stays empty after its ";".
                                        SyncMode_Enum += RegValue.ToString();
                                    }
                                    catch (Exception) 
                                    {
                                        //Do nothing, prevent other driver write failed
                                    }
                                }
                            }
                        }
                    }

                    // Restores the driver's monitor index to the selected monitor after the
                    // per-monitor writes have moved it.
                    SetAPI_CMD_Set_Data_DWord("MonitorIndex_UC;" + CurrentMonitorIndex);
                    SetAPI_CMD_Set_Data_DWord("MonitorIndex_API;" + CurrentMonitorIndex);
                    #endregion//Modify Mode and Write into Driver

                    #region To update isChecked State
                    // The string is stored before the buttons change, so the stored modes do not
                    // depend on the UI update below succeeding.
                    SetCurrentMode_SyncData(SyncMode_Enum);
                    //Change isChecked state in UI
                    if (this.Type_Sync_MNT.Visibility == Visibility.Visible)
                    {
                        bool _bSuccess_Mode = false;
                        // Matches the Sync buttons against CurEyeRestMode_Sync, which was set
                        // while field 0 was rebuilt. If nothing matches, the first button is
                        // checked.
                        for (Int32 i = 0; i < this.ListRadioButton_Sync.Count; i++)
                        {
                            if (System.Convert.ToInt16(this.ListRadioButton_Sync[i].Tag) == (int)DataCenter.CurEyeRestMode_Sync)
                            {
                                this.ListRadioButton_Sync[i].IsChecked = true;
                                _bSuccess_Mode = true;
                                break;
                            }
                        }
                        if (!_bSuccess_Mode)
                        {
                            this.ListRadioButton_Sync[0].IsChecked = true;
                        }
                    }

                    // Notebook entries resend the stored NB mode and recheck the NB buttons. Brand
                    // entries work on the selected monitor, not monitor i. Other entries switch on
                    // the single DataCenter others mode.
                    for (Int32 i = 0; i < this.UC_DetectedMonitorList.Count; i++)
                    {
                        if (UC_DetectedMonitorList[i].Contains("NB"))
                        {
                            // This resend passes true, while the game path passes false.
                            SendData_NB(DataCenter.CurEyeRestMode_NB, "NB", true);
                            bool _bSuccess_Mode = false;
                            for (Int32 j = 0; j < this.ListRadioButton_NB.Count; j++)
                            {
                                if (System.Convert.ToInt16(this.ListRadioButton_NB[j].Tag) == (int)DataCenter.CurEyeRestMode_NB)
                                {
                                    this.ListRadioButton_NB[j].IsChecked = true;
                                    _bSuccess_Mode = true;
                                    break;
                                }
                            }
                            if (!_bSuccess_Mode)
                            {//After confirming that the support set Standard
                                ListRadioButton_NB[0].IsChecked = true;
                            }
                        }
                        else if (UC_DetectedMonitorList[i].Contains("PELRAVEL"))
                        {
                            if (UC_DetectedMonitorList[CurrentMonitorIndex].Contains("PELRAVEL M"))
                            {
                                // The selected brand monitor's stored mode is sent as "name,mode"
                                // and then matched against the button Tags.
                                int eyeRestMode = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "EyeRestMode_" + UC_DetectedMonitorList[CurrentMonitorIndex]);
                                DataCenter.CurEyeRestMode_GamingOSD = (Enum_EyeRestMode_MNT)eyeRestMode;

                                SetAPI_CMD_Mode_GamingOSDData(UC_DetectedMonitorList[CurrentMonitorIndex] + "," + eyeRestMode);
                                bool _bSuccess_Mode = false;
                                for (Int32 j = 0; j < this.ListRadioButton_MNT.Count; j++)
                                {
                                    if (System.Convert.ToInt16(this.ListRadioButton_MNT[j].Tag) == (int)DataCenter.CurEyeRestMode_GamingOSD)
                                    {
                                        this.ListRadioButton_MNT[j].IsChecked = true;
                                        _bSuccess_Mode = true;
                                        break;
                                    }
                                }
                                if (!_bSuccess_Mode)
                                {//After confirming that the support set Standard
                                    ListRadioButton_MNT[0].IsChecked = true;
                                }
                            }
                        }
                        else
                        { //* 當前機種為False,OptiXSpark時
                            // Values without a case, such as -1, leave the Others buttons and the
                            // slider unchanged.
                            switch (System.Convert.ToInt16(DataCenter.CurEyeRestMode_Others))
                            {
                                case (int)Enum_EyeRestMode_Others.EyeRest:
                                    this.Mode_Others_EyeRest.IsChecked = true;
                                    this.EyeRest_Slider_Border.Visibility = Visibility.Visible;
                                    break;
                                case (int)Enum_EyeRestMode_Others.Game:
                                    this.Mode_Others_Game.IsChecked = true;
                                    this.EyeRest_Slider_Border.Visibility = Visibility.Collapsed;
                                    break;
                                case (int)Enum_EyeRestMode_Others.Movie:
                                    this.Mode_Others_Movie.IsChecked = true;
                                    this.EyeRest_Slider_Border.Visibility = Visibility.Collapsed;
                                    break;
                                case (int)Enum_EyeRestMode_Others.Customize:
                                    this.Mode_Others_Customize.IsChecked = true;
                                    this.EyeRest_Slider_Border.Visibility = Visibility.Collapsed;
                                    break;
                                case (int)Enum_EyeRestMode_Others.Default:
                                    this.Mode_Others_Default.IsChecked = true;
                                    this.EyeRest_Slider_Border.Visibility = Visibility.Collapsed;
                                    break;
                            }

                        }
                    }
                    #endregion//END To update isChecked State

                }


            }));
            }
            finally
            {
                // Runs even when the UI block throws, so the AutoMode_UI item is always sent back
                // with nothing after its separator and the flag is restored.
                SetAPI_CMD_Set_Data("AutoMode_UI;");
                this.bCurrentModeChange = true;
            }
        }

        /// <summary>
        /// Runs on the watcher thread. The UI reload runs synchronously through the dispatcher.
        /// After it returns, the saved modes are re-sent from this thread, even if the reload
        /// returned early or threw.
        /// </summary>
        internal void List_ControlName_EventWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            if (!CS_CommonAPI.C_Registry.IsKeyExist("Component\\True Color\\Data"))
            {
                return;
            }

            // Any exception inside this block is swallowed by its final catch, and control still
            // reaches the driver loop below.
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    #region Load Detectied Monitors
                    String getMonitorNames = String.Empty;
                    getMonitorNames = C_Registry.GetKeyValue("Component\\True Color\\Data", "List_ControlName_API");
                    // List_ControlName_API is a comma-separated list. An empty value gives one
                    // empty entry, not an empty list.
                    API_DetectedMonitorList = new List<String>(getMonitorNames.Split(new Char[] { ',' }));
                    // These three calls run before the selection is reset to 0, and ChangeZone
                    // then receives StackButtonArray as it stands after them.
                    CompareSupportModel();
                    CompareAll();
                    InitialFunctionStackBtnArray();
                    // Selecting index 0 keeps the indexing below valid for any non-empty monitor
                    // list.
                    CurrentMonitorIndex = 0;

                    ChangeZone(StackButtonArray);
                    #endregion//Load Detectied Monitors

                    // Restore the last interface of the monitor after adjusting through driver API.
                    if (!UC_DetectedMonitorList[CurrentMonitorIndex].Contains("PELRAVEL") && !UC_DetectedMonitorList[CurrentMonitorIndex].Contains("NB") && this.StackButtonArray != null)
                    {
                        // The screen restore applies only when the selected monitor is neither a
                        // brand nor an NB monitor. It pauses 150 ms on the UI thread before
                        // reading the UC list and index.
                        System.Threading.Thread.Sleep(150);

                        List<String> monitors = new List<string>(CS_CommonAPI.C_Registry.GetKeyValue("Component\\True Color\\Data", "List_ControlName_UC").Split(new Char[] { ',' }));
                        // MonitorIndex_API is read from the same Data key the auto-mode handler
                        // writes with "MonitorIndex_API;".
                        int monitorIndex = CS_CommonAPI.C_Registry.GetKeyIntValue("Component\\True Color\\Data", "MonitorIndex_API");

                        // MonitorIndex_API is used only when it is a position in the UC list: not
                        // missing (-1) and smaller than the list count. Otherwise the selection
                        // stays at 0.
                        if(monitors.Count>monitorIndex && monitorIndex >= 0)
                        {
                            CurrentMonitorIndex = monitorIndex;
                        }

                        // Every button is cleared first, so at most one monitor button ends up
                        // checked. Null entries are skipped.
                        for (Int32 i = 0; i < this.StackButtonArray.Length; i++)
                        {
                           if(this.StackButtonArray[i] != null)
                            StackButtonArray[i].stack_button.IsChecked = false;
                        }

                        if (this.StackButtonArray.Count() > CurrentMonitorIndex)
                        {
                            StackButtonArray[CurrentMonitorIndex].stack_button.IsChecked = true;
                        }
                        else
                        {
                            // This return leaves only the dispatcher block. The driver loop after
                            // it still runs.
                            return;
                        }

                        
                        // The name comes from the UC list and not the API list, and it forms the
                        // registry value name read below.
                        this.CurrentMonitorFriendlyName = monitors[CurrentMonitorIndex]; //currentIndex 0 friendlyId is SCREEN1 monitor
                        int RegOthersData = C_Registry.GetKeyIntValue("Component\\True Color\\Data", "PromoteMode");

                        // PromoteMode is cast straight to the others-mode enum. That cast decides
                        // the slider state further down, whatever position is read below.
                        this.RegOthersData = RegOthersData; //Get original value from registry before TrueColor visibility change
                        DataCenter.CurEyeRestMode_Others = (Enum_EyeRestMode_Others)this.RegOthersData;
                        ModifyUIButton("Others");

                        if (!String.IsNullOrEmpty(this.CurrentMonitorFriendlyName))
                        {
                            // Another fixed pause of about 1000 ms, because the condition never
                            // becomes true.
                            System.Threading.SpinWait.SpinUntil(() => false, 1000);
                            int position = CS_CommonAPI.C_Registry.GetKeyIntValue("Component\\True Color\\Data", "EyeRestMode_" + this.CurrentMonitorFriendlyName); //OSD fw value if fw not support list support mode return -1
                            switch (position)
                            {
                                case (int)Enum_EyeRestMode_Others.EyeRest:
                                    // BeginInvoke only queues the check and click. They run after
                                    // this whole dispatcher block has finished, so the slider and
                                    // visibility settings below are applied first.
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        this.Mode_Others_EyeRest.IsChecked = true;
                                        this.RadioButton_EyeRestMode_Others_Click(this.Mode_Others_EyeRest, null);
                                    }));
                                    break;
                                case (int)Enum_EyeRestMode_Others.Game:
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        this.Mode_Others_Game.IsChecked = true;
                                        this.RadioButton_EyeRestMode_Others_Click(this.Mode_Others_Game, null);
                                    }));
                                    break;
                                case (int)Enum_EyeRestMode_Others.Movie:
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        this.Mode_Others_Movie.IsChecked = true;
                                        this.RadioButton_EyeRestMode_Others_Click(Mode_Others_Movie, null);
                                    }));
                                    break;
                                case (int)Enum_EyeRestMode_Others.Customize:
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        this.Mode_Others_Customize.IsChecked = true;
                                        this.RadioButton_EyeRestMode_Others_Click(Mode_Others_Customize, null);
                                    }));
                                    break;
                                case (int)Enum_EyeRestMode_Others.Default:
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        this.Mode_Others_Default.IsChecked = true;
                                        this.RadioButton_EyeRestMode_Others_Click(Mode_Others_Default, null);
                                    }));
                                    break;
                            }
                        }
                        else
                        {
                            // An empty friendly name skips the panel display and the index
                            // message, but the driver loop still runs.
                            return;
                        }

                        this.bOthersChecked = true;
                        this.Type_Others.Visibility = Visibility.Visible;

                        //Control others mode UI display
                        if (DataCenter.CurEyeRestMode_Others == Enum_EyeRestMode_Others.EyeRest)
                        {
                            this.LoadEyeRestGamma();
                            this.EyeRest_Slider_Border.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.EyeRest_Slider_Border.Visibility = Visibility.Collapsed;
                        }

                        //Regist current monitor index for OSD editor
                        JSON_Bytes = Encoding.UTF8.GetBytes("CurrentMonitor," + (CurrentMonitorIndex + 1).ToString());
                        // The message is 1-based, so index 0 gives "CurrentMonitor,1". Byte 0 of
                        // the buffer is kept and the payload follows from offset 1.
                        Array.Resize(ref DataCenter.CMD_Mode_SyncData_DWord, 1 + JSON_Bytes.Length);
                        Array.Copy(JSON_Bytes, 0, DataCenter.CMD_Mode_SyncData_DWord, 1, JSON_Bytes.Length);
                        C_Client.SendData(DataCenter.ComponentID, DataCenter.CMD_Mode_SyncData_DWord);
                        bSelfApply = false;

                        #region Turning ON/OFF MODE display
                        try 
                        {
                            //Monitor change - show ON/OFF MODE button with NB monitor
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
                        catch { /* exception */ }
                        #endregion//Turning ON/OFF MODE display
                    }
                }
                catch (Exception){
                }
            }));

            #region Send Registry Item To Driver
            // Built on the watcher thread from the list as the reload left it. Entries have the
            // form "name,mode" and are joined by ';', for example "A#1,3;B#2,0".
            String ModeData = "";
            
            #region NB
            for (Int32 i = 0; i < UC_DetectedMonitorList.Count; i++)
            {
                if (UC_DetectedMonitorList[i].Contains("NB"))
                {  //MODE_NB
                    // Every NB entry rereads the same EyeRestMode_NB value and resends it. With
                    // two NB entries it is sent twice.
                    RegNBData = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "EyeRestMode_NB");
                    DataCenter.CurEyeRestMode_NB = (Enum_EyeRestMode_NB)RegNBData;
                    SendData_NB(DataCenter.CurEyeRestMode_NB, "NB", true);
                }
                else if (UC_DetectedMonitorList[i].Contains("PELRAVEL"))
                { //MODE_MNT
                  //MODE_MNT_GamingOSD
                    try
                    {
                        // A failed read or a stored -1 both become mode 0, so the cast and
                        // hardware write always receive a defined number.
                        RegGamingOSDData = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "EyeRestMode_" + UC_DetectedMonitorList[i]);
                    }
                    catch (Exception)
                    { RegGamingOSDData = 0;}
                    if (RegGamingOSDData == -1) { RegGamingOSDData = 0; }
                    DataCenter.CurEyeRestMode_GamingOSD = (Enum_EyeRestMode_MNT)RegGamingOSDData;
                    if (ModeData == "")
                    {
                        ModeData = this.UC_DetectedMonitorList[i] + "," + RegGamingOSDData.ToString();
                    }
                    else
                    {
                        ModeData = ModeData + ";" + this.UC_DetectedMonitorList[i] + "," + RegGamingOSDData.ToString();
                    }
                    #region PELRAVEL MA,MP,ME Apply Mode When AP Start ByID
                    if (UC_DetectedMonitorList[i].Contains("PELRAVEL"))
                    {
                        int _monitorIndex = 0;
                        // A name without '#' uses device index 0. A suffix that is not numeric
                        // makes ToUInt16 throw, and here nothing catches that.
                        if (UC_DetectedMonitorList[i].IndexOf("#") != -1)
                        {
                            _monitorIndex = System.Convert.ToUInt16(UC_DetectedMonitorList[i].Split(new char[] { '#' })[1]);
                        }

                        int _timeout = 0;
                        // Waits at most 150 × 20 ms, about 3 seconds, for isBusy to clear, then
                        // writes regardless.
                        while (isBusy && _timeout++ < 150)
                        {
                            Thread.Sleep(20);
                        }
                        // The third argument depends on the name suffix: the first suffix gives 1,
                        // the second gives 2, and any other name gives 3, the same value the
                        // auto-mode handler always uses.
                        if (UC_DetectedMonitorList[i].IndexOf("_Creator") != -1) //StartUp apply registry setting
                        {
                            //PELRAVEL TrueColor Applicatoin Dll - SetMonitorModeByIndex for Creator 
                            SetMonitorModeByIndex(_monitorIndex, Convert.ToInt16(RegGamingOSDData), 1);
                        }
                        else if (UC_DetectedMonitorList[i].IndexOf("_Summit") != -1) //StartUp apply registry setting
                        {
                            //PELRAVEL TrueColor Applicatoin Dll - SetMonitorModeByIndex for Summit
                            SetMonitorModeByIndex(_monitorIndex, Convert.ToInt16(RegGamingOSDData), 2);
                        }
                        else
                        {
                            SetMonitorModeByIndex(_monitorIndex, Convert.ToInt16(RegGamingOSDData), 3);
                        }

                    }
                    #endregion PELRAVEL MA,MP,ME Apply Mode When AP Start ByID

                }
            }
            #endregion//NB
            #endregion    //END Send Registry Item To Driver        
        }
        #endregion 
    }
}
