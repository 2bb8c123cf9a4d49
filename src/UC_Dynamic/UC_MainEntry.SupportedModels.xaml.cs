/*
 * Decides which detected screens the colour component lists, then builds each listed screen's mode
 * list, a combined sync string and the current-mode positions that go with them.
 * CompareSupportModel reads the sync flag and platform type and turns API_DetectedMonitorList into
 * UC_DetectedMonitorList. Along the way it renames some screens and swaps others for their
 * matching OSD entries. It then publishes the names it joined. CompareAll reads that list to fill
 * SupportStyleList, SyncStyleArray-based sync data and List_OverWolf_CurrentMode, sets the warning
 * and white windows, and queues a show command on the dispatcher; the enums turn stored numeric
 * mode codes into the names those lists compare against.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.ComponentModel;
using Application = System.Windows.Application;
using System.Windows.Media;
using CS_CommonAPI;

namespace UC_Dynamic
{
    /// <summary>
    /// Numeric values are the stored mode codes for "NB" screens. CompareAll casts codes to this
    /// enum and compares the member name with strings, so renaming a member changes which stored
    /// mode is found. Casting a code with no member yields its digits, for example "9", which
    /// matches no name.
    /// </summary>
    enum Enum_EyeRestMode_NB : short
    {
        /// <summary>
        /// Code 1 is the first value; no member has code 0.
        /// </summary>
        NewLight = 1,
        Reading = 2,
        CC = 3,
        Default = 4,
        DC = 5,
    }

    /// <summary>
    /// Mode codes for "PELRAVEL" screens. CompareAll casts model codes, the sync registry value and
    /// the monitor's reported mode to this enum and compares by name. The fixed list given to other
    /// screens in CompareAll spells out the same five names, so renaming a member also breaks those
    /// matches.
    /// </summary>
    enum Enum_EyeRestMode_MNT : short
    {
        /// <summary>
        /// Code 1 is also the value CompareAll falls back to when the sync registry read fails or
        /// returns -1.
        /// </summary>
        EyeRest = 1,
        Game = 2,
        Movie = 3,
        Customize = 4,
        /// <summary>
        /// Default is code 5 here but code 4 in Enum_EyeRestMode_NB, so a code must be cast to the
        /// enum that matches the screen's kind.
        /// </summary>
        Default = 5,
    }

    /// <summary>
    /// Used only to read back the stored mode for monitors that are neither PELRAVEL nor NB. Code 5
    /// (Default) is the fallback when nothing is stored.
    /// </summary>
    enum Enum_EyeRestMode_Others : short
    {
        EyeStyle = 1,
        ReadingMode = 2,
        TwilightMode = 3,
        NotWhite = 4,
        Default = 5,
    }

}

namespace UC_True_Color
{
    public partial class UC_MainEntry : UserControl
    {
        /// <summary>
        /// Rebuilds UC_DetectedMonitorList from scratch out of API_DetectedMonitorList. The sync
        /// registry flag and the platform type pick one of four filtering paths. Afterwards the
        /// kept names are joined, sent as "List_ControlName_UC", and a matching index is sent when
        /// the external control-name list differs in length. CompareAll reads the list this method
        /// leaves behind.
        /// </summary>
        private void CompareSupportModel()
        {
            // Read each time rather than cached; only the exact string "True" selects the sync
            // path, so any other value, including an empty one, takes the non-sync path.
            string SyncFunc = C_Registry.GetKeyValue("Component\\True Color\\Data", "bMonitorSync");
            // Cleared before any filtering so that entries from an earlier call never survive;
            // every path below only adds.
            UC_DetectedMonitorList.Clear();

            // Any exception from building the support object or parsing is swallowed. The
            // assignment is then skipped, so isSupport keeps whatever value it had before this
            // call.
            try
            {
                //-------------- 若電腦有安裝 SOC OSD 則比較型號 若無則確認需要的功能需要有支援正常 則 Append -------------
                DataCenter._Support = new EX_Support(DataCenter.PlatformInfo);
                isSupport = DataCenter._Support.ParseIsSupport(DataCenter.ComponentName);
            }
            catch { }

            // Both branches split by platform. On NB only "NB" panels and PELRAVEL screens found in
            // the OSD data are kept. On other platforms PELRAVEL screens are checked first, and the
            // rest depend on the platform type or isSupport.
            if (SyncFunc == "True")
            {
                // On NB, "NB" panels are kept by their full detected name, and "PELRAVEL" screens
                // are replaced by matching OSD entries. Any other screen is dropped on this path.
                if (DataCenter.PlatformInfo.PlatformType == Enum_Platform.NB)
                {
                    for (int i = 0; i < API_DetectedMonitorList.Count; i++)
                    {
                        string temp_str = string.Empty;
                        // Everything from the first '#' on is dropped before matching. For example
                        // "PELRAVEL X#2" becomes "PELRAVEL X". A name without '#' is used whole.
                        if (API_DetectedMonitorList[i].IndexOf('#') > -1)
                        {
                            temp_str = API_DetectedMonitorList[i].Remove(API_DetectedMonitorList[i].IndexOf('#'));
                        }
                        else
                        {
                            temp_str = API_DetectedMonitorList[i]; ;
                        }
                        // The test is a substring test on the '#'-stripped name, so any name
                        // containing "NB" anywhere takes this branch before the "PELRAVEL" test is
                        // tried.
                        if (temp_str.Contains("NB"))
                        {
                            // Both flags must be set, or the panel is dropped entirely; nothing
                            // else on this path adds an "NB" screen.
                            if (bExistsTrueColor && bExistsTrueColorVersion)
                            {
                                UC_DetectedMonitorList.Add(API_DetectedMonitorList[i]);
                            }
                        }
                        else if (temp_str.Contains("PELRAVEL"))
                        {
                            bool bool_Append = false;

                            // OSD data is loaded lazily, only when the list is still empty. If
                            // loading leaves it empty, the loop below runs zero times and the
                            // screen is not listed.
                            if (SupportGamingOSDList.Count <= 0)
                            {
                                LoadGamingOSDData();
                            }
                            for (int j = 0; j < SupportGamingOSDList.Count; j++)
                            {
                                // Only the OSD entry's part before its first '#' is searched for
                                // the stripped name, but the whole entry, suffix included, is what
                                // gets listed. For example, the entry "PELRAVEL X2#5" matches a
                                // screen "PELRAVEL X" and is added as "PELRAVEL X2#5".
                                if (SupportGamingOSDList[j].Split(new char[] { '#' })[0].Contains(temp_str))
                                {
                                    // An empty target list is handled apart because the
                                    // duplicate-check loop below would run zero times on it and
                                    // add nothing.
                                    if (UC_DetectedMonitorList.Count == 0)
                                    {
                                        UC_DetectedMonitorList.Add(SupportGamingOSDList[j]);
                                        bool_Append = true;
                                    }
                                    else
                                    {
                                        // The entry is added only after it has been compared with
                                        // every listed entry. The break below then ends the search
                                        // after one addition.
                                        for (int a = 0; a < UC_DetectedMonitorList.Count; a++)
                                        {
                                            if (SupportGamingOSDList[j] == UC_DetectedMonitorList[a])
                                            {
                                                break;
                                            }
                                            else if (a == UC_DetectedMonitorList.Count - 1)
                                            {
                                                UC_DetectedMonitorList.Add(SupportGamingOSDList[j]);
                                                bool_Append = true;
                                                break;
                                            }
                                        }
                                    }
                                    // The search over OSD entries stops after the first entry
                                    // actually added. An entry that was already listed leaves the
                                    // flag false, so later OSD entries are still tried for this
                                    // screen.
                                    if (bool_Append)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // First pass: decide whether any detected PELRAVEL screen is known, either as
                    // an old model or as an exact OSD entry. It stops at the first hit. If one is
                    // found, only PELRAVEL screens are listed below and all others are left out.
                    bool b_PELRAVEL_Support = false;
                    for (int i = 0; i < API_DetectedMonitorList.Count; i++)
                    {
                        string str_ModelName = string.Empty;
                        if (API_DetectedMonitorList[i].IndexOf('#') > -1)
                        {
                            str_ModelName = API_DetectedMonitorList[i].Remove(API_DetectedMonitorList[i].IndexOf('#'));
                        }
                        else
                        {
                            str_ModelName = API_DetectedMonitorList[i];
                        }
                        if (str_ModelName.Contains("PELRAVEL"))
                        {
                            // The old-model test is a substring test: an old entry "PELRAVEL X2"
                            // accepts the stripped name "PELRAVEL X".
                            if (List_GamingOSDInfo.OldPELRAVELMonitor.Any(x => x.Contains(str_ModelName)))
                            {
                                b_PELRAVEL_Support = true;
                            }
                            if (!b_PELRAVEL_Support)
                            {
                                for (int j = 0; j < SupportGamingOSDList.Count; j++)
                                {
                                    // The OSD prefix is compared with the full detected name, not
                                    // the stripped one, so this exact test can only succeed for a
                                    // detected name that has no '#'.
                                    if (SupportGamingOSDList[j].Split(new char[] { '#' })[0] == API_DetectedMonitorList[i])
                                    {
                                        b_PELRAVEL_Support = true;
                                        break;
                                    }
                                }
                            }
                            // One recognised screen is enough to stop this pass; the second pass
                            // below decides each screen separately.
                            if (b_PELRAVEL_Support)
                            {
                                break;
                            }
                        }
                    }
                    // Second pass over all screens. Each PELRAVEL screen is checked again on its
                    // own, so an unknown PELRAVEL screen is skipped even though another one set the
                    // flag.
                    if (b_PELRAVEL_Support)
                    {
                        for(int i = 0; i < API_DetectedMonitorList.Count; i++)
                        {
                            string str_ModelName = string.Empty;
                            if (API_DetectedMonitorList[i].IndexOf('#') > -1)
                            {
                                str_ModelName = API_DetectedMonitorList[i].Remove(API_DetectedMonitorList[i].IndexOf('#'));
                            }
                            else
                            {
                                str_ModelName = API_DetectedMonitorList[i];
                            }
                            if (str_ModelName.Contains("PELRAVEL"))
                            {
                                bool bool_Append = false;

                                // Loading is done here, in the second pass, so the first pass's
                                // exact OSD test ran against whatever the list held before this
                                // call.
                                if (SupportGamingOSDList.Count <= 0)
                                {
                                    LoadGamingOSDData();
                                }
                                // Same two-stage recognition as the first pass: the old-model
                                // substring test, then an exact match of the OSD prefix with the
                                // full detected name.
                                if (List_GamingOSDInfo.OldPELRAVELMonitor.Any(x => x.Contains(str_ModelName)))
                                {
                                    bool_Append = true;
                                }
                                if (!bool_Append)
                                {
                                    for (int j = 0; j < SupportGamingOSDList.Count; j++)
                                    {
                                        if (SupportGamingOSDList[j].Split(new char[] { '#' })[0] == API_DetectedMonitorList[i])
                                        {
                                            bool_Append = true;
                                            break;
                                        }
                                    }
                                }
                                // A recognised screen is listed through its OSD entries. Here the
                                // stripped name is searched in the whole OSD entry, not only in
                                // the part before '#'.
                                if (bool_Append)
                                {
                                    for (int j = 0; j < SupportGamingOSDList.Count; j++)
                                    {
                                        if (SupportGamingOSDList[j].Contains(str_ModelName))
                                        {
                                            if (UC_DetectedMonitorList.Count == 0)
                                            {
                                                UC_DetectedMonitorList.Add(SupportGamingOSDList[j]);
                                                bool_Append = true;
                                            }
                                            else
                                            {
                                                for (int a = 0; a < UC_DetectedMonitorList.Count; a++)
                                                {
                                                    if (SupportGamingOSDList[j] == UC_DetectedMonitorList[a])
                                                    {
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        UC_DetectedMonitorList.Add(SupportGamingOSDList[j]);
                                                        bool_Append = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (bool_Append)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (!b_PELRAVEL_Support)
                    {
                        // No detected PELRAVEL screen was recognised. Every screen is now handled
                        // by platform rules alone, without OSD data.
                        for (int i = 0; i < API_DetectedMonitorList.Count; i++)
                        {
                            // On QC, SW or AMD, or when isSupport is set, every screen is listed;
                            // PELRAVEL names are shortened and all others are kept whole. On other
                            // platforms, only PELRAVEL screens named exactly in TCMSIMonitor are
                            // listed.
                            if (DataCenter.PlatformInfo.PlatformType == Enum_Platform.QC ||
                                DataCenter.PlatformInfo.PlatformType == Enum_Platform.SW||
                                DataCenter.PlatformInfo.PlatformType == Enum_Platform.AMD ||
                                isSupport                                               )
                            {
                                if (API_DetectedMonitorList[i].Contains("PELRAVEL"))
                                {
                                    // PELRAVEL names are split on spaces and the first word is
                                    // dropped. "PELRAVEL G27" gives "G27" and "PELRAVEL G27 QD"
                                    // gives "G27 QD". A single-word name falls through both tests
                                    // and is not added.
                                    if (API_DetectedMonitorList[i].Split(new char[] { ' ' }).Length == 2)
                                    {
                                        UC_DetectedMonitorList.Add(API_DetectedMonitorList[i].Split(new char[] { ' ' })[1]);
                                    }
                                    else if (API_DetectedMonitorList[i].Split(new char[] { ' ' }).Length > 2)
                                    {
                                        string str_ModelName = "";
                                        // Rebuilds the name from word 1 onward. For "PELRAVEL G27
                                        // QD", j = 2 gives "G27 QD"; a fourth word would be
                                        // appended at j = 3. Consecutive spaces give empty words,
                                        // so they stay doubled in the result.
                                        for (int j = 2; j < API_DetectedMonitorList[i].Split(new char[] { ' ' }).Length; j++)
                                        {
                                            if (j == 2)
                                            {
                                                str_ModelName = API_DetectedMonitorList[i].Split(new char[] { ' ' })[1] + " " + API_DetectedMonitorList[i].Split(new char[] { ' ' })[2];
                                            }
                                            else
                                            {
                                                str_ModelName = str_ModelName + " " + API_DetectedMonitorList[i].Split(new char[] { ' ' })[j];
                                            }
                                        }
                                        UC_DetectedMonitorList.Add(str_ModelName);
                                    }
                                }
                                else
                                {
                                    // Non-PELRAVEL screens are listed under their full detected
                                    // name, '#' suffix included.
                                    UC_DetectedMonitorList.Add(API_DetectedMonitorList[i]);
                                }
                            }
                            else
                            {
                                if (API_DetectedMonitorList[i].Contains("PELRAVEL"))
                                {
                                    // Membership in TCMSIMonitor needs an exact, case-sensitive
                                    // match of the full detected name. Each break below ends the
                                    // search at the first match.
                                    for (int j = 0; j < List_GamingOSDInfo.TCMSIMonitor.Count; j++)
                                    {
                                        if (List_GamingOSDInfo.TCMSIMonitor[j] == API_DetectedMonitorList[i])
                                        {
                                            if (API_DetectedMonitorList[i].Split(new char[] { ' ' }).Length == 2)
                                            {
                                                UC_DetectedMonitorList.Add(API_DetectedMonitorList[i].Split(new char[] { ' ' })[1]);
                                                break;
                                            }
                                            else if (API_DetectedMonitorList[i].Split(new char[] { ' ' }).Length > 2)
                                            {
                                                string str_ModelName = "";
                                                for (int k = 2; k < API_DetectedMonitorList[i].Split(new char[] { ' ' }).Length; k++)
                                                {
                                                    if (k == 2)
                                                    {
                                                        str_ModelName = API_DetectedMonitorList[i].Split(new char[] { ' ' })[1] + " " + API_DetectedMonitorList[i].Split(new char[] { ' ' })[2];
                                                    }
                                                    else
                                                    {
                                                        str_ModelName = str_ModelName + " " + API_DetectedMonitorList[i].Split(new char[] { ' ' })[k];
                                                    }
                                                }
                                                UC_DetectedMonitorList.Add(str_ModelName);
                                                break;
                                            }
                                            else
                                            {
                                                // A matching single-word name, where Split gives one
                                                // part, ends the search without adding anything.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Non-sync path. Unlike the sync branch, the "NB" and "PELRAVEL" tests here look at
                // the full detected string, but OSD matching still uses the '#'-stripped temp_str.
                if (DataCenter.PlatformInfo.PlatformType == Enum_Platform.NB)
                {
                    // Same flow as the sync NB path: lazy OSD load, prefix search with the
                    // stripped name, and a stop at the first added entry.
                    for (int i = 0; i < API_DetectedMonitorList.Count; i++)
                    {
                        string temp_str = string.Empty;
                        if (API_DetectedMonitorList[i].IndexOf('#') > -1)
                        {
                            temp_str = API_DetectedMonitorList[i].Remove(API_DetectedMonitorList[i].IndexOf('#'));
                        }
                        else
                        {
                            temp_str = API_DetectedMonitorList[i]; ;
                        }
                        // A screen whose name holds both "NB" and "PELRAVEL" takes this "NB"
                        // branch and never reaches the OSD search.
                        if (API_DetectedMonitorList[i].Contains("NB"))
                        {
                            if (bExistsTrueColor && bExistsTrueColorVersion)
                            {
                                UC_DetectedMonitorList.Add(API_DetectedMonitorList[i]);
                            }
                        }
                        else if (API_DetectedMonitorList[i].Contains("PELRAVEL"))
                        {
                            bool bool_Append = false;

                            if (SupportGamingOSDList.Count <= 0)
                            {
                                LoadGamingOSDData();
                            }
                            for (int j = 0; j < SupportGamingOSDList.Count; j++)
                            {
                                // The detected name is stripped of its '#' suffix before this
                                // search, even though the branch was chosen using the full name.
                                if (SupportGamingOSDList[j].Split(new char[] { '#' })[0].Contains(temp_str))
                                {
                                    if (UC_DetectedMonitorList.Count == 0)
                                    {
                                        UC_DetectedMonitorList.Add(SupportGamingOSDList[j]);
                                        bool_Append = true;
                                    }
                                    else
                                    {
                                        for (int a = 0; a < UC_DetectedMonitorList.Count; a++)
                                        {
                                            if (SupportGamingOSDList[j] == UC_DetectedMonitorList[a])
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                UC_DetectedMonitorList.Add(SupportGamingOSDList[j]);
                                                bool_Append = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (bool_Append)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Every screen is handled on its own. A PELRAVEL screen that is found in the
                    // OSD data is listed from that data, and anything not matched falls through to
                    // the platform rules below.
                    for (int i = 0; i < API_DetectedMonitorList.Count; i++)
                    {
                        // Reset for each screen so that the fallback below depends only on this
                        // screen's own recognition.
                        bool bool_Append = false;
                        string str_ModelName = string.Empty;
                        if (API_DetectedMonitorList[i].IndexOf('#') > -1)
                        {
                            str_ModelName = API_DetectedMonitorList[i].Remove(API_DetectedMonitorList[i].IndexOf('#'));
                        }
                        else
                        {
                            str_ModelName = API_DetectedMonitorList[i];
                        }
                        if (API_DetectedMonitorList[i].Contains("PELRAVEL"))
                        {
                            bool bool_supportOSD = false;
                            if (SupportGamingOSDList.Count <= 0)
                            {
                                LoadGamingOSDData();
                            }
                            // bool_Append marks that the screen is known. bool_supportOSD
                            // separately marks that an entry was added, so a known screen whose
                            // entry is already listed still skips the fallback below.
                            bool_Append = List_GamingOSDInfo.OldPELRAVELMonitor.Any(x => x.Contains(str_ModelName));
                            // The exact OSD test runs only when the old-model substring test
                            // failed. It compares with the full detected name, so a detected name
                            // with '#' can pass only the old-model test.
                            if (!bool_Append)
                            {
                                for (int j = 0; j < SupportGamingOSDList.Count; j++)
                                {
                                    if (SupportGamingOSDList[j].Split(new char[] { '#' })[0] == API_DetectedMonitorList[i])
                                    {
                                        bool_Append = true;
                                        break;
                                    }
                                }
                            }
                            if (bool_Append)
                            {
                                for (int j = 0; j < SupportGamingOSDList.Count; j++)
                                {
                                    // The stripped name is searched only in the OSD entry's part
                                    // before '#'. The entry itself, suffix included, is what gets
                                    // listed.
                                    if (SupportGamingOSDList[j].Split(new char[] { '#' })[0].Contains(str_ModelName))
                                    {
                                        if (UC_DetectedMonitorList.Count == 0)
                                        {
                                            UC_DetectedMonitorList.Add(SupportGamingOSDList[j]);
                                            // The index is reset only when the added entry is the
                                            // first one in the list; later additions leave it
                                            // unchanged.
                                            CurrentPELRAVELMonitorIndex = 0;
                                            bool_supportOSD = true;
                                        }
                                        else
                                        {
                                            for (int a = 0; a < UC_DetectedMonitorList.Count; a++)
                                            {
                                                if (SupportGamingOSDList[j] == UC_DetectedMonitorList[a])
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    UC_DetectedMonitorList.Add(SupportGamingOSDList[j]);
                                                    bool_supportOSD = true;
                                                    break;
                                                }
                                            }
                                        }
                                        // Stops after the first entry that was really added. If
                                        // every match was already listed, the loop runs to the end
                                        // and the screen adds nothing new.
                                        if (bool_supportOSD)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Reached by non-PELRAVEL screens and by PELRAVEL screens that are not
                        // known.
                        if (!bool_Append)
                        {
                            // These platform rules match the sync path's fallback, so a given
                            // screen gets the same shortened or full name on either path.
                            if (DataCenter.PlatformInfo.PlatformType == Enum_Platform.QC ||
                                DataCenter.PlatformInfo.PlatformType == Enum_Platform.SW ||
                                DataCenter.PlatformInfo.PlatformType == Enum_Platform.AMD ||
                                isSupport)
                            {
                                // The trailing space is required here, so "PELRAVEL" must be
                                // followed by a word. Otherwise the whole name is added as is.
                                if (API_DetectedMonitorList[i].Contains("PELRAVEL "))
                                {
                                    // Exactly two words: only the second is kept, so "PELRAVEL
                                    // G27" becomes "G27".
                                    if (API_DetectedMonitorList[i].Split(new char[] { ' ' }).Length == 2)
                                    {
                                        UC_DetectedMonitorList.Add(API_DetectedMonitorList[i].Split(new char[] { ' ' })[1]);
                                    }
                                    else if (API_DetectedMonitorList[i].Split(new char[] { ' ' }).Length > 2)
                                    {
                                        string str_DisplayName = "";
                                        // Three or more words are joined from word 1 on. "PELRAVEL
                                        // G27 QD" becomes "G27 QD".
                                        for (int j = 2; j < API_DetectedMonitorList[i].Split(new char[] { ' ' }).Length; j++)
                                        {
                                            if (j == 2)
                                            {
                                                str_DisplayName = API_DetectedMonitorList[i].Split(new char[] { ' ' })[1] + " " + API_DetectedMonitorList[i].Split(new char[] { ' ' })[2];
                                            }
                                            else
                                            {
                                                str_DisplayName = str_DisplayName + " " + API_DetectedMonitorList[i].Split(new char[] { ' ' })[j];
                                            }
                                        }
                                        UC_DetectedMonitorList.Add(str_DisplayName);
                                    }
                                }
                                else
                                {
                                    UC_DetectedMonitorList.Add(API_DetectedMonitorList[i]);
                                }
                            }
                            else
                            {
                                // Without the support conditions, a PELRAVEL screen is listed only
                                // when its full name appears exactly in TCMSIMonitor. A
                                // non-PELRAVEL screen is dropped.
                                if (API_DetectedMonitorList[i].Contains("PELRAVEL"))
                                {
                                    for (int j = 0; j < List_GamingOSDInfo.TCMSIMonitor.Count; j++)
                                    {
                                        if (List_GamingOSDInfo.TCMSIMonitor[j] == API_DetectedMonitorList[i])
                                        {
                                            if (API_DetectedMonitorList[i].Split(new char[] { ' ' }).Length == 2)
                                            {
                                                UC_DetectedMonitorList.Add(API_DetectedMonitorList[i].Split(new char[] { ' ' })[1]);
                                                break;
                                            }
                                            else if (API_DetectedMonitorList[i].Split(new char[] { ' ' }).Length > 2)
                                            {
                                                string str_DisplayName = "";
                                                for (int k = 2; k < API_DetectedMonitorList[i].Split(new char[] { ' ' }).Length; k++)
                                                {
                                                    if (k == 2)
                                                    {
                                                        str_DisplayName = API_DetectedMonitorList[i].Split(new char[] { ' ' })[1] + " " + API_DetectedMonitorList[i].Split(new char[] { ' ' })[2];
                                                    }
                                                    else
                                                    {
                                                        str_DisplayName = str_DisplayName + " " + API_DetectedMonitorList[i].Split(new char[] { ' ' })[k];
                                                    }
                                                }
                                                UC_DetectedMonitorList.Add(str_DisplayName);
                                                break;
                                            }
                                            else
                                            {
                                                // A single-word name that matched the list ends the
                                                // search and is not added.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
            // Joins the kept names with commas and no spaces, keeping any '#' suffix, so
            // ["PELRAVEL X#2", "NB"] gives "PELRAVEL X#2,NB". An empty list gives "".
            string str_ViewModelName = "";
            for (int i = 0; i < UC_DetectedMonitorList.Count; i++)
            {
                if (str_ViewModelName == "")
                {
                    str_ViewModelName = UC_DetectedMonitorList[i];
                }
                else if (UC_DetectedMonitorList[i].Split(new char[] { '#' }).Count() > 0)
                {
                    str_ViewModelName = str_ViewModelName + "," + UC_DetectedMonitorList[i];
                }
                else
                {
                    str_ViewModelName = str_ViewModelName + "," + UC_DetectedMonitorList[i];
                }
            }
            // The joined names are sent even when the list is empty, so the receiver always gets
            // the latest result of this call.
            SetAPI_CMD_Set_Data("List_ControlName_UC;" + str_ViewModelName);
            try
            {
                // The external list is split on commas, the same separator used when joining
                // above.
                string[] CtrlNameList = C_Registry.GetExternKeyValue("SOFTWARE\\WOW6432Node\\PELRAVEL\\PELRAVEL Center\\Component\\True Color\\Data", "List_ControlName_API").Split(new char[] { ',' });
                // Only when the two lists differ in length is an index sent. The index is that of
                // the first external name containing the text before the first '#' of the joined
                // string. For "PELRAVEL X#2,NB", that text is "PELRAVEL X".
                if (CtrlNameList.Length != UC_DetectedMonitorList.Count)
                {
                    string[] str_Check = str_ViewModelName.Split(new char[] { '#' });
                    for (int list_index = 0; list_index < CtrlNameList.Length; list_index++)
                    {
                        if (CtrlNameList[list_index].Contains(str_Check[0]))
                        {
                            // list_index is zero-based and counts positions in the external list,
                            // not in UC_DetectedMonitorList.
                            SetAPI_CMD_Set_Data_DWord("MonitorIndex_API;" + list_index.ToString());
                            break;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Turns UC_DetectedMonitorList, as CompareSupportModel left it, into per-screen mode
        /// lists, a ';'-separated sync string and 1-based current-mode positions. It also sets the
        /// warning and white windows and, at most once until MainUISet is cleared, queues a show
        /// command for the main UI. The relaunch window is collapsed on every path.
        /// </summary>
        private void CompareAll()
        {
            int currentMonitorCount = 0;
            string Sync_Style = "";
            string Mode = "";
            // No screen was listed: support is turned off, the sync data is cleared, and MainUISet
            // is reset so the next non-empty run queues the show command again.
            if (UC_DetectedMonitorList.Count <= 0)
            {
                bSupportTrueColor = false;
                SetData_TrueColor_SyncData("");
                MainUISet = false;
                // Whether any screen was detected at all picks the white window and payload byte
                // 1; an empty list, or an empty first name, picks payload byte 2 and a log line.
                if (API_DetectedMonitorList.Count > 0 && !string.IsNullOrEmpty(API_DetectedMonitorList[0]))
                {

                    Type_WhiteWindow.Visibility = Visibility.Visible;
                    Grid_Warning_PopWindow.Visibility = Visibility.Collapsed;

                    // BeginInvoke queues the work on the control's dispatcher and returns at once,
                    // so the command is sent after this method has finished.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        byte[] temp_data = { (byte)1 };
                        // Array.Resize allocates a new array that keeps the first eight bytes,
                        // zero-padding a shorter array. The one payload byte then goes at index 8.
                        // The shared DataCenter field is replaced by the new array.
                        Array.Resize(ref DataCenter.CMD_Show_TrueColor, 8 + temp_data.Length);
                        Array.Copy(temp_data, 0, DataCenter.CMD_Show_TrueColor, 8, temp_data.Length);
                        DataCenter.Transfer_ToUI("MainUI", DataCenter.CMD_Show_TrueColor);
                    }));
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        byte[] temp_data = { (byte)2 };
                        Array.Resize(ref DataCenter.CMD_Show_TrueColor, 8 + temp_data.Length);
                        Array.Copy(temp_data, 0, DataCenter.CMD_Show_TrueColor, 8, temp_data.Length);
                        DataCenter.Transfer_ToUI("MainUI", DataCenter.CMD_Show_TrueColor);
                        Log.LibLogWriter("CompareAll() API_DetectedMonitor Count = 0");
                    }));
                }
            }
            else
            {
                string SyncFunc = C_Registry.GetKeyValue("Component\\True Color\\Data", "bMonitorSync");
                Type_WhiteWindow.Visibility = Visibility.Collapsed;

                // The warning appears only when some detected screens were left out of the list
                // and sync is off; with sync on it is always hidden.
                if (API_DetectedMonitorList.Count > UC_DetectedMonitorList.Count && SyncFunc != "True")
                {
                    Grid_Warning_PopWindow.Visibility = Visibility.Visible;
                }
                else
                {
                    Grid_Warning_PopWindow.Visibility = Visibility.Collapsed;
                }

                bSupportTrueColor = true;
                SupportStyleList.Clear();
                // SupportStyleList[i] is read right after each screen's list is added, so exactly
                // one list must be added per screen to keep it aligned with UC_DetectedMonitorList.
                for (int i = 0; i < UC_DetectedMonitorList.Count; i++)
                {
                    // The "PELRAVEL" test runs before the "NB" test, so a name containing both
                    // gets the MNT mode list.
                    if (UC_DetectedMonitorList[i].Contains("PELRAVEL"))
                    {
                        for (int j = 0; j < List_GamingOSDInfo.Model.Count; j++)
                        {
                            // The OSD model name must equal exactly the listed entry's part before
                            // '#'. A list is added for every matching model, and
                            // currentMonitorCount rises once per match.
                            if (List_GamingOSDInfo.Model[j].Name == UC_DetectedMonitorList[i].Split(new char[] { '#' })[0])
                            {
                                mode_temp = new List<string>();
                                for (int k = 0; k < List_GamingOSDInfo.Model[j].Mode.Count; k++)
                                {
                                    // Each model mode code is cast to Enum_EyeRestMode_MNT and
                                    // stored by name; a code with no member is stored as its
                                    // digits.
                                    mode_temp.Add(((Enum_EyeRestMode_MNT)List_GamingOSDInfo.Model[j].Mode[k]).ToString());
                                }
                                SupportStyleList.Add(mode_temp);
                                currentMonitorCount++;
                            }
                        }
                        Mode = "";
                        for (int l = 0; l < SupportStyleList[i].Count; l++)
                        {
                            if (Mode == "")
                            {
                                Mode = SupportStyleList[i][l];
                            }
                            else
                            {
                                Mode = Mode + "," + SupportStyleList[i][l];
                            }
                        }
                        if (Sync_Style == "")
                        {
                            // Each screen adds a segment "index|kind|modes" with a 1-based index.
                            // The first PELRAVEL screen with modes EyeRest and Game gives
                            // "1|MNT|EyeRest,Game".
                            Sync_Style = (i + 1).ToString() + "|MNT" + "|" + Mode;
                        }
                        else
                        {
                            Sync_Style = Sync_Style + ";" + (i + 1).ToString() + "|MNT" + "|" + Mode;
                        }
                    }
                    else if (UC_DetectedMonitorList[i].Contains("NB"))
                    {
                        // SystemFamily is read from the BIOS registry key and uppercased, so the
                        // prefix tests below ignore case.
                        string SystemFamily = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\HARDWARE\\DESCRIPTION\\System\\BIOS", "SystemFamily", "").ToString().ToUpper();
                        // Uses ordinal prefix tests: a family "GX..." or "ST..." counts as gaming,
                        // and anything else, including an empty value, does not.
                        bool IsGamingNB = SystemFamily.StartsWith("G", StringComparison.Ordinal) || SystemFamily.StartsWith("ST", StringComparison.Ordinal);
                        // bExistsPanel selects InitData entry 0, otherwise entry 1. The gaming
                        // test then picks DC_Mode for gaming and CC_Mode for the rest.
                        if (bExistsPanel)
                        {
                            mode_temp = new List<string>();
                            if (!IsGamingNB)
                            {
                                for (int j = 0; j < List_NBInfo.InitData[0].CC_Mode.Count; j++)
                                {
                                    mode_temp.Add(((Enum_EyeRestMode_NB)List_NBInfo.InitData[0].CC_Mode[j]).ToString());
                                }
                            }
                            else
                            {
                                for (int j = 0; j < List_NBInfo.InitData[0].DC_Mode.Count; j++)
                                {
                                    mode_temp.Add(((Enum_EyeRestMode_NB)List_NBInfo.InitData[0].DC_Mode[j]).ToString());
                                }
                            }
                            SupportStyleList.Add(mode_temp);
                        }
                        else
                        {
                            mode_temp = new List<string>();
                            if (!IsGamingNB)
                            {
                                for (int j = 0; j < List_NBInfo.InitData[1].CC_Mode.Count; j++)
                                {
                                    mode_temp.Add(((Enum_EyeRestMode_NB)List_NBInfo.InitData[1].CC_Mode[j]).ToString());
                                }
                            }
                            else
                            {
                                for (int j = 0; j < List_NBInfo.InitData[1].DC_Mode.Count; j++)
                                {
                                    mode_temp.Add(((Enum_EyeRestMode_NB)List_NBInfo.InitData[1].DC_Mode[j]).ToString());
                                }
                            }
                            SupportStyleList.Add(mode_temp);
                        }
                        // Counted after either branch, so each NB screen adds exactly one mode
                        // list and one to the count.
                        currentMonitorCount++;

                        Mode = "";
                        for (int l = 0; l < SupportStyleList[i].Count; l++)
                        {
                            if (Mode == "")
                            {
                                Mode = SupportStyleList[i][l];
                            }
                            else
                            {
                                Mode = Mode + "," + SupportStyleList[i][l];
                            }
                        }
                        if (Sync_Style == "")
                        {
                            Sync_Style = (i + 1).ToString() + "|NB" + "|" + Mode;
                        }
                        else
                        {
                            Sync_Style = Sync_Style + ";" + (i + 1).ToString() + "|NB" + "|" + Mode;
                        }
                        // The log line carries the whole sync string built so far, not only this
                        // screen's segment.
                        Log.LibLogWriter("SystemFamily = " + SystemFamily + " IsGamingNB = " + IsGamingNB + " Style = " + Sync_Style);
                    }
                    else
                    {
                        // Screens that are neither PELRAVEL nor NB get a fixed mode list and do not
                        // count toward currentMonitorCount, so they never enable sync on their
                        // own.
                        mode_temp = new List<string>();
                        mode_temp.Add("EyeRest");
                        mode_temp.Add("Game");
                        mode_temp.Add("Movie");
                        mode_temp.Add("Customize");
                        mode_temp.Add("Default");
                        SupportStyleList.Add(mode_temp);
                        Mode = "";
                        for (int j = 0; j < SupportStyleList[i].Count; j++)
                        {
                            if (Mode == "")
                            {
                                Mode = SupportStyleList[i][j];
                            }
                            else
                            {
                                Mode = Mode + "," + SupportStyleList[i][j];
                            }
                        }
                        if (Sync_Style == "")
                        {
                            Sync_Style = (i + 1).ToString() + "|Others" + "|" + Mode;
                        }
                        else
                        {
                            Sync_Style = Sync_Style + ";" + (i + 1).ToString() + "|Others" + "|" + Mode;
                        }
                    }
                }
                // Sync is offered only when at least two PELRAVEL or NB screens were counted. The
                // sync entry is put in slot 0, for example "0|Sync|EyeRest,Default;1|MNT|...".
                if (currentMonitorCount >= 2)
                {
                    bShowSync = true;
                    CheckSyncStyle();
                    Mode = "";
                    for (int i = 0; i < SyncStyleArray.Count; i++)
                    {
                        if (Mode == "")
                        {
                            Mode = SyncStyleArray[i];
                        }
                        else
                        {
                            Mode = Mode + "," + SyncStyleArray[i];
                        }
                    }
                    Sync_Style = "0|Sync" + "|" + Mode + ";" + Sync_Style;
                }
                else
                {
                    bShowSync = false;
                    // Without sync, the leading ';' leaves slot 0 empty, so screen segments keep
                    // their place: ";1|NB|NewLight,Reading".
                    Sync_Style = ";" + Sync_Style;
                }
                SetData_TrueColor_SyncData(Sync_Style);
                List_OverWolf_CurrentMode.Clear();
                // Runs Count + 1 times: i = 0 is the sync slot and i > 0 stands for screen i - 1.
                // Each slot can add zero, one or several positions.
                for (int i = 0; i <= SupportStyleList.Count; i++)
                {
                    if (i == 0)
                    {
                        if (bShowSync)
                        {
                            try
                            {
                                // A read that throws and a stored -1 both fall back to code 1,
                                // which is EyeRest.
                                RegSyncData = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "EyeRestMode_Sync");
                            }
                            catch (Exception) { RegSyncData = 1; }
                            if (RegSyncData == -1) RegSyncData = 1;
                            for (int s = 0; s < SyncStyleArray.Count; s++)
                            {
                                // Positions are 1-based. If SyncStyleArray is ["EyeRest", "Movie",
                                // "Default"] and the stored code is 3 (Movie), position 2 is
                                // added.
                                if (SyncStyleArray[s] == ((Enum_EyeRestMode_MNT)RegSyncData).ToString())
                                {
                                    List_OverWolf_CurrentMode.Add(s + 1);
                                }
                            }
                            // If the stored code matched nothing, every entry equal to the first
                            // sync style is added, which is normally position 1. Enum.Parse throws
                            // unless SyncStyleArray[0] is a member name of Enum_EyeRestMode_MNT or
                            // a number.
                            if (List_OverWolf_CurrentMode.Count == 0)
                            {
                                for (int s = 0; s < SyncStyleArray.Count; s++)
                                {
                                    if (SyncStyleArray[s] == ((Enum_EyeRestMode_MNT)Enum.Parse(typeof(Enum_EyeRestMode_MNT), SyncStyleArray[0])).ToString())
                                    {
                                        List_OverWolf_CurrentMode.Add(s + 1);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without sync, slot 0 always holds 0.
                            List_OverWolf_CurrentMode.Add(0);
                        }
                    }
                    else
                    {
                        for (int j = 0; j < SupportStyleList[i - 1].Count; j++)
                        {
                            if (UC_DetectedMonitorList[i - 1].Contains("NB"))
                            {
                                // The NB mode code is read from the registry and cast to
                                // Enum_EyeRestMode_NB, so the stored code must follow that enum's
                                // numbering.
                                RegNBData = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "EyeRestMode_NB");
                                if (SupportStyleList[i - 1][j] == ((Enum_EyeRestMode_NB)RegNBData).ToString())
                                {
                                    List_OverWolf_CurrentMode.Add(j + 1);
                                }
                            }
                            else if (UC_DetectedMonitorList[i - 1].Contains("PELRAVEL"))
                            {
                                // The current mode comes from the monitor itself. A call that
                                // throws, and a returned -1, both give 0; code 0 has no MNT
                                // member, so its name "0" matches no mode and no position is
                                // added.
                                int iCurrentMode = 0;
                                try
                                {
                                    // The argument is 1 when the entry contains "_Creator", 2 when
                                    // it contains "_Summit" and 3 otherwise. On the NB platform a
                                    // second argument, the result of an exact list-membership
                                    // test, is passed too.
                                    if (DataCenter.PlatformInfo.PlatformType == Enum_Platform.NB)
                                    {
                                        if (UC_DetectedMonitorList[i - 1].IndexOf("_Creator") != -1)
                                        {
                                            iCurrentMode = sendMonitorCmd.GetScarleMode(1, UC_DetectedMonitorList.Contains("NB"));
                                        }
                                        else if (UC_DetectedMonitorList[i - 1].IndexOf("_Summit") != -1)
                                        {
                                            iCurrentMode = sendMonitorCmd.GetScarleMode(2, UC_DetectedMonitorList.Contains("NB"));
                                        }
                                        else
                                        {
                                            iCurrentMode = sendMonitorCmd.GetScarleMode(3, UC_DetectedMonitorList.Contains("NB"));
                                        }
                                    }
                                    else
                                    {
                                        if (UC_DetectedMonitorList[i - 1].IndexOf("_Creator") != -1)
                                        {
                                            iCurrentMode = sendMonitorCmd.GetScarleMode(1);
                                        }
                                        else if (UC_DetectedMonitorList[i - 1].IndexOf("_Summit") != -1)
                                        {
                                            iCurrentMode = sendMonitorCmd.GetScarleMode(2);
                                        }
                                        else
                                        {
                                            iCurrentMode = sendMonitorCmd.GetScarleMode(3);
                                        }
                                    }
                                }
                                catch (Exception) { iCurrentMode = 0; }
                                if (iCurrentMode == -1)
                                {
                                    iCurrentMode = 0;
                                }
                                if (SupportStyleList[i - 1][j] == ((Enum_EyeRestMode_MNT)iCurrentMode).ToString())
                                {
                                    List_OverWolf_CurrentMode.Add(j + 1);
                                }
                            }
                            else
                            {
                                // Each other screen has its own registry value named
                                // "EyeRestMode_" plus its listed name. A -1 falls back to code 5,
                                // and the code is read through Enum_EyeRestMode_Others.
                                RegOthersData = C_Registry.GetKeyIntValue(DataCenter.Path_RegData, "EyeRestMode_" + UC_DetectedMonitorList[i - 1]);
                                if (RegOthersData == -1) RegOthersData = 5;
                                if (SupportStyleList[i - 1][j] == ((Enum_EyeRestMode_Others)RegOthersData).ToString())
                                {
                                    List_OverWolf_CurrentMode.Add(j + 1);
                                }
                            }
                        }
                    }
                }
                // List_OverWolf_CurrentMode must be filled before these two calls, which run in
                // this order after the loop.
                ModifyCurrentMode_SyncData();
                SetCurrentMode_SyncData(OverWolf_CurrentMode);
                // MainUISet limits the show command to once per run of non-empty results; only the
                // empty-list path above clears it.
                if (!MainUISet)
                {
                    MainUISet = true;
                    // Payload byte 1 is sent when the manufacturer string contains either listed
                    // value or when isSupport is set; otherwise byte 2 is sent and a log line is
                    // written.
                    if (DataCenter.PlatformInfo.Manufacturer.Contains("SyvaNo") || DataCenter.PlatformInfo.Manufacturer.Contains("MS") || isSupport)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            byte[] temp_data = { (byte)1 };
                            Array.Resize(ref DataCenter.CMD_Show_TrueColor, 8 + temp_data.Length);
                            Array.Copy(temp_data, 0, DataCenter.CMD_Show_TrueColor, 8, temp_data.Length);
                            DataCenter.Transfer_ToUI("MainUI", DataCenter.CMD_Show_TrueColor);
                        }));
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            byte[] temp_data = { (byte)2 };
                            Array.Resize(ref DataCenter.CMD_Show_TrueColor, 8 + temp_data.Length);
                            Array.Copy(temp_data, 0, DataCenter.CMD_Show_TrueColor, 8, temp_data.Length);
                            DataCenter.Transfer_ToUI("MainUI", DataCenter.CMD_Show_TrueColor);
                            Log.LibLogWriter("CompareAll() Not Support");
                        }));
                    }

                }
            }
            // Runs on both the empty and non-empty paths, so the relaunch window is always hidden
            // when this method returns.
            Type_RelaunchWindow.Visibility = Visibility.Collapsed;
        }
    }
}
