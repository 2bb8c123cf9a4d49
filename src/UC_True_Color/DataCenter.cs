/*
 * Holds the component's shared state as static fields: its name and ID, a command handler and main
 * entry control, current and original mode selections, option value tables, and the byte arrays
 * used as command codes. Nothing here has behaviour of its own; other code reads and assigns these
 * fields directly, so every value is shared by all users of the class for the life of the process.
 * Fields left at null must be assigned before use.
 */
using static UC_True_Color.Gdi32dll;
using GamingMonitor.Helper;
using MonitorControlLibrary;
using System;
using System.IO;
using System.Windows;
using System.Threading;
using PI = CS_CommonAPI;
using System.Windows.Forms;

namespace UC_True_Color
{
    static class DataCenter
    {
        //Core
        #region System_info
        //ComponentName and Feature
        internal static string ComponentName = "True Color";
        /// <summary>
        /// One-element arrays holding the same text as ComponentName, so index 0 is the only valid
        /// index.
        /// </summary>
        internal static string[] FeatureName = new string[1] { "True Color" };
        internal static string[] DisplayName = new string[1] { "True Color" };
        internal static int ComponentID;

        //Base function
        internal static CS_CommonAPI.CommandHandler Transfer_ToUI = null;//UI-->Core cmd
        internal static UC_MainEntry MainEntry = null;

        //Data object
        internal static string Path_RegData = "";
        internal static PI.Struct_PlatformInfo PlatformInfo;
        internal static Enum_EyeRestMode CurEyeRestMode = Enum_EyeRestMode.Default;
        internal static Enum_EyeRestMode_Others CurEyeRestMode_Others = Enum_EyeRestMode_Others.Default;
        /// <summary>
        /// GamingOSD starts at User while the Sync field below starts at Gamer, so these two
        /// Enum_EyeRestMode_MNT fields differ until one is set.
        /// </summary>
        internal static Enum_EyeRestMode_MNT CurEyeRestMode_GamingOSD = Enum_EyeRestMode_MNT.User;
        internal static Enum_EyeRestMode_NB CurEyeRestMode_NB = Enum_EyeRestMode_NB.AdobeRGB;
        internal static Enum_EyeRestMode_MNT CurEyeRestMode_Sync=Enum_EyeRestMode_MNT.Gamer;//For AIEngine function(2015/05/01)

        /// <summary>
        /// Both start at 0, so before either is assigned the original and current types compare
        /// equal.
        /// </summary>
        internal static int OriginalEyeRestType = 0;
        internal static int CurEyeRestType = 0;

        /// <summary>
        /// Like every command array here this is a mutable static, so writing one of its elements
        /// changes the bytes every later user sees.
        /// </summary>
        internal static byte[] CMD_Show_TrueColor = new byte[] { 0x02, 0x00, 0x00, 0x01, 0xFF, 0xFF, 0xFF,0x14 };

        /// <summary>
        /// Only the outer arrays of four are created; each inner row is null until assigned, so
        /// indexing [i][j] before that row is filled throws NullReferenceException.
        /// </summary>
        internal static int[][] OriginalOptionValues = new int[4][];
        internal static int[][] CurOptionValues = new int[4][];
        internal static int[][] EyeRestOptionValues = new int[4][];

        /// <summary>
        /// Created when the class is first used, unlike Thread_ParseFlow, which stays null until
        /// some code assigns a thread.
        /// </summary>
        internal static ScenaMax _ScenaMax = new ScenaMax();
        internal static Thread Thread_ParseFlow;

        /// <summary>
        /// Standard Win32 values: WM_SYSCOMMAND is the window system-command message and SC_KEYMENU
        /// is the system-command code for opening the window menu from the keyboard.
        /// </summary>
        internal const int WM_SYSCOMMAND = 0x112;
        internal const int SC_KEYMENU = 0xF100;
        internal static RAMP _rampUser = new RAMP(0);
        #endregion


        #region Transfer Cmd type and content
        /// <summary>
        /// No two of the one-byte codes in this region share a value.
        /// </summary>
        internal static byte[] CMD_Mode_Others_EyeRest = new byte[] { 0x01 };
        internal static byte[] CMD_Mode_Others_Game = new byte[] { 0x02 };
        internal static byte[] CMD_Mode_Others_Movie = new byte[] { 0x03 };
        internal static byte[] CMD_Mode_Others_Customize = new byte[] { 0x04 };
        internal static byte[] CMD_Mode_Others_Default = new byte[] { 0x05 };
        

        internal static byte[] CMD_Mode_CustomizeData_Apply = new byte[] { 0x63 };

        internal static byte[] CMD_Set_AutoOn_Mode = new byte[] { 0x21 };
        internal static byte[] CMD_Set_AutoOff_Mode = new byte[] { 0x22 };

        internal static byte[] CMD_Mode_EyeRestMode = new byte[] { 0x50 };
        internal static byte[] CMD_Mode_GamingOSDData = new byte[] { 0x51 };//(2015/02/09)cmd
        internal static byte[] CMD_Mode_SyncData_Str = new byte[] { 0x52 };
        internal static byte[] CMD_Mode_SyncData_DWord = new byte[] { 0x53 };

        internal static byte[] CMD_Set_Data = new byte[] { 0x54 };//To set data to Registry
        internal static byte[] CMD_Set_Data_DWord = new byte[] { 0x55 };
        internal static byte[] CMD_Set_Data_DetectedMonitorList = new byte[] { 0x56 };//To set monitors haed detected.[ID format ex : SAMXXYY  SAMNB (2015/01/26)]

        internal static byte[] CMD_Set_Data_List_ControlName_UC = new byte[] { 0x57 };//Send CMD to UC core and set to Register and File(2015/02/03)
        internal static byte[] CMD_Set_Data_List_ControlName_API = new byte[] { 0x58 };//Send CMD partly to API and set to Register(2015/02/03)
        internal static byte[] CMD_Set_Temp_Monitor_Mode = new byte[] { 0x59 };//For monitor mode temp if temp mode change status[Lens] (2015/02/04);

        internal static byte[] CMD_Clear_Promote = new byte[] { 0x60 };//For LU Single Mode

        internal static byte[] CMD_Re_DetectedMonitor = new byte[] { 0x64 };//To Re_Detected monitor (2015/01/21)
        internal static byte[] CMD_Reset_MonitorSync = new byte[] { 0x65 };//To Re_sync monitor (2015/01/21)
        internal static byte[] CMD_isDetected = new byte[] { 0x66 };

        internal static byte[] CMD_Send_TrueColorSyncValue = new byte[] { 0x70 };
        internal static byte[] CMD_Send_TrueColorIsVisible = new byte[] { 0x71 };

        internal static byte[] CMD_Send_UsbInit = new byte[] { 0x72 };
        internal static byte[] CMD_Set_Data_GamingMode_DisplayMode = new byte[] { 0x73 };//For gaming mode Info
        internal static byte[] CMD_Set_Data_MonitorType = new byte[] { 0x74 };//For monitor type Info
        internal static byte[] CMD_Set_Data_ClearNGM_Command = new byte[] { 0x75 };//For NGM2.2 FULL3.0 Command Sync
        internal static byte[] CMD_Set_AIEngine_Data = new byte[] { 0x76 };
        
        internal static byte[] CMD_Set_MNT = new byte[] { 0x78 };//To Set monitor hwd (2015/01/07)
        internal static byte[] CMD_Get_MNT_CurrentMode = new byte[] { 0x79 };

        internal static byte[] CMD_Set_LCID = new byte[] { 0x80 };
        internal static byte[] CMD_Get_NB_CurrentMode = new byte[] { 0x81 };

        internal static byte[] CMD_Set_AIEngine_DisplayStr = new byte[] { 0x82 };

        /// <summary>
        /// These two, CMD_Change_UIStyle_Language and CMD_NB_OneButton_Reset share their first
        /// seven bytes and differ only in the last.
        /// </summary>
        internal static byte[] CheckBox_ExpandSwitch_Checked = new byte[] { 0x09, 0x09, 0x09, 0x09, 0xFF, 0xFF, 0xFF, 0x03 };
        internal static byte[] CheckBox_ExpandSwitch_Unchecked = new byte[] { 0x09, 0x09, 0x09, 0x09, 0xFF, 0xFF, 0xFF, 0x04 };

        internal static byte[] CMD_Change_UIStyle_Language = new byte[] { 0x09, 0x09, 0x09, 0x09, 0xFF, 0xFF, 0xFF, 0x07 };
        /// <summary>
        /// The creation and deletion codes differ only in their final byte; CMD_USB_DeviceChange
        /// and CMD_SendUWP_Version share a different seven-byte prefix with the CMD_LU_UI codes and
        /// CMD_ReleaseAllModule.
        /// </summary>
        internal static byte[] CMD_USB_CreationEvent = new byte[] { 0x05, 0x03, 0x01, 0x08, 0x09, 0x09, 0x00, 0x01 };
        internal static byte[] CMD_USB_DeletionEvent = new byte[] { 0x05, 0x03, 0x01, 0x08, 0x09, 0x09, 0x00, 0x02 };
        internal static byte[] CMD_USB_DeviceChange = new byte[] { 0x05, 0x03, 0x01, 0x08, 0x07, 0x00, 0x00, 0x08 };
        internal static byte[] CMD_SendUWP_Version = new byte[] { 0x05, 0x03, 0x01, 0x08, 0x07, 0x00, 0x00, 0x06 };
        internal static byte[] CMD_ActionData = new byte[] { 0x05, 0x03, 0x01, 0x08, 0x00, 0x00, 0x08, 0x01 };
        internal static byte[] CMD_NB_OneButton_Reset = new byte[] { 0x09, 0x09, 0x09, 0x09, 0xFF, 0xFF, 0xFF, 0x08 };

        /// <summary>
        /// These three share their first seven bytes and differ from the CMD_LU_UI codes only in
        /// the sixth byte, 0x01 here and 0x00 there; e.g. CMD_UPDATE_UI_SHOW and
        /// CMD_LU_UI_UpdateMode both end in 0x01.
        /// </summary>
        internal static byte[] CMD_UPDATE_UI_SHOW = new byte[] { 0x05, 0x03, 0x01, 0x08, 0x07, 0x01, 0x00, 0x01 };
        internal static byte[] CMD_UPDATE_UI_HIDE = new byte[] { 0x05, 0x03, 0x01, 0x08, 0x07, 0x01, 0x00, 0x02 };
        internal static byte[] CMD_UPDATE_UI_SHOW_NoUnit = new byte[] { 0x05, 0x03, 0x01, 0x08, 0x07, 0x01, 0x00, 0x05 };

        /// <summary>
        /// The final byte in this family runs 0x01 to 0x03 here and continues with 0x06, 0x07 and
        /// 0x08 in CMD_SendUWP_Version, CMD_ReleaseAllModule and CMD_USB_DeviceChange, so a new
        /// member needs an unused final byte to stay distinct.
        /// </summary>
        internal static byte[] CMD_LU_UI_UpdateMode = new byte[] { 0x05, 0x03, 0x01, 0x08, 0x07, 0x00, 0x00, 0x01 };
        internal static byte[] CMD_LU_UI_Scan_SHOW = new byte[] { 0x05, 0x03, 0x01, 0x08, 0x07, 0x00, 0x00, 0x02 };
        internal static byte[] CMD_LU_UI_Scan_HIDE = new byte[] { 0x05, 0x03, 0x01, 0x08, 0x07, 0x00, 0x00, 0x03 };
        /// <summary>
        /// Four bytes long, unlike the eight-byte codes around it.
        /// </summary>
        internal static byte[] CMD_UpdateLanguage = new byte[] { 0x01, 0x00, 0x01, 0x03 };

        /// <summary>
        /// Show and hide differ only in the final byte, 0x01 versus 0x02.
        /// </summary>
        internal static byte[] CMD_Show_PopWindow_Mask = new byte[] { 0x07, 0x01, 0x01, 0x01, 0x01, 0x00, 0x00, 0x01 };
        internal static byte[] CMD_Hide_PopWindow_Mask = new byte[] { 0x07, 0x01, 0x01, 0x01, 0x01, 0x00, 0x00, 0x02 };
        internal static byte[] CMD_ReleaseAllModule=new byte[] { 0x05, 0x03, 0x01, 0x08, 0x07, 0x00, 0x00, 0x07 };

        //For module ctrl      
        internal static PI.EX_Support _Support = null;
        internal static TrueColor_MNT MNT_List;
        #endregion
    }
}
