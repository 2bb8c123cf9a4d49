// Stand-in for the host application's SDK: the platform description that the host hands to a
// plug-in, and its enums.
using System.Collections.Generic;

namespace CS_CommonAPI
{
    /// <summary>
    /// Host callback that delivers a plug-in's command to another UI of the host.
    /// </summary>
    public delegate void CommandHandler(string target, byte[] data);

    public enum Enum_Platform
    {
        IntelPLS,
        QC,
        SW,
        AMD,
        Notebook,
        NB = Notebook,
    }

    public enum PlatformUI
    {
        Gaming,
        CreatorCenter,
        EVA_DARK,
        EVA_LIGHT,
    }

    /// <summary>
    /// Decodes the same UI_Platform number as PlatformUI.
    /// </summary>
    public enum Enum_UI_Platform
    {
        Alpine_Ridge,
        Titan_Ridge,
        EVA,
        EVA_SKU2,
    }

    public enum Enum_ColorTheme
    {
        DefaultMode = 0,
        GameMode = 1,
    }

    /// <summary>
    /// The notebook's colour-space codes, as stored in EyeRestMode_NB.
    /// </summary>
    public enum Enum_NB_Type_Mode
    {
        sRGB = 0x00,
        Customize = 0x01,
        Gamer = 0x02,
        Movie = 0x03,
        Anti_blue = 0x04,
        Office = 0x05,
        AdobeRGB = 0x06,
        DCIP3 = 0x08,
        DisplayP3 = 0x09,
    }

    public struct Struct_MonitorInfo
    {
        /// <summary>GDI device name, for example \\.\DISPLAY1.</summary>
        public string DisplayID;
        public string DeviceID;
    }

    public struct Struct_PlatformInfo
    {
        public Enum_Platform PlatformType;
        public int UI_Platform;
        public int DisplayLCID;
        public string Manufacturer;
        public string Path_Data;
        public string Path_ProgramData;
        public List<Struct_MonitorInfo> MonitorInfo;
    }

    public class EX_Support
    {
        public EX_Support(Struct_PlatformInfo info)
        {
        }

        /// <summary>
        /// True when the host lists the component: its key Component\name exists.
        /// </summary>
        public bool ParseIsSupport(string componentName)
        {
            return C_Registry.IsKeyExist("Component\\" + componentName);
        }
    }
}
