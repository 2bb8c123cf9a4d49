/*
 * Defines mode numbering for monitor, notebook and other device families. It also defines a
 * control that shows one 76-pixel toggle button, whose style and automation name depend on the
 * device name it is given. For NB and PELRAVEL names, and only when asked, a sync check box is
 * placed beside the button; it starts unchecked and disabled. The button's Tag holds a
 * pipe-separated string that ModifyTag rewrites from a decrementing start index.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace UC_True_Color
{
    /// <summary>
    /// Values run consecutively from User = 0 up to Gamer = 12.
    /// </summary>
    public enum Enum_EyeRestMode_MNT
    {
        User = 0,
        AdobeRGB,
        DisplayP3,
        sRGB,
        Movie,
        Office,
        BlackWhite,
        DICOM,
        AntiBlue,
        FPS,
        Racing,
        RTS,
        Gamer
    }

    /// <summary>
    /// The codes are not contiguous: no member uses 0x07.
    /// </summary>
    public enum Enum_EyeRestMode_NB
    {
        sRGB = 0x00,
        Customize = 0x01,
        Gamer = 0x02,
        Movie = 0x03,
        AntiBlue = 0x04,
        Office = 0x05,
        AdobeRGB = 0x06,
        DCIP3 = 0x08,
        DisplayP3 = 0x09,
    }

    public enum Enum_EyeRestMode_Others
    {
        EyeRest = 0x01,
        Game = 0x02,
        Movie = 0x03,
        Customize = 0x04,
        Default = 0x05,
    }
    /// <summary>
    /// The five modes of the legacy page.
    /// </summary>
    public enum Enum_EyeRestMode
    {
        EyeRest = 0x01,
        Game = 0x02,
        Movie = 0x03,
        Customize = 0x04,
        Default = 0x05,
    }

    /// <summary>
    /// Family passed to SetMonitorModeByIndex: 3 for all other vendor monitors.
    /// </summary>
    public enum Enum_Mode_Status
    {
        Local_Mode = 3,
    }
    public partial class UserControl_SyncBTN : UserControl
    {
        /// <summary>
        /// Both controls are created with the object, and the constructor places them on
        /// main_canvas.
        /// </summary>
        public ToggleButton stack_button = new ToggleButton();
        public CheckBox SyncCheck = new CheckBox();
        public string ButtonStyle = "";
        /// <summary>
        /// iStartIndex starts at -1, and each ModifyTag call lowers it by one before it is written
        /// into the Tag.
        /// </summary>
        public int iCount, iStartIndex = -1, iKeepPartIndex;
        public bool bSelectAll, bSync;
        public string sMainDevice = "";

        public int SelectIdx { get; set; }

        /// <summary>
        /// tag must be a string split by '|' into at least four fields, or ModifyTag fails when it
        /// indexes them.
        /// </summary>
        public UserControl_SyncBTN(string _ButtonName, string tag, bool ShowSync)
        {
            InitializeComponent();

            // The first match wins, so a name holding both "NB" and "PELRAVEL" takes the NB style.
            if (_ButtonName.Contains("NB"))
            {
                ButtonStyle = "Style_Button_NB";
                stack_button.SetValue(System.Windows.Automation.AutomationProperties.NameProperty, "NB");
            }
            else if (_ButtonName.Contains("PELRAVEL"))
            {
                ButtonStyle = "Style_Button_GamingOSD";
                stack_button.SetValue(System.Windows.Automation.AutomationProperties.NameProperty, "MNT");
            }
            else
            {
                ButtonStyle = "Style_Button_Others";
                stack_button.SetValue(System.Windows.Automation.AutomationProperties.NameProperty, "Others");
            }

            // Clearing first leaves only the controls added below on the canvas.
            main_canvas.Children.Clear();

            stack_button.Width = 76;
            stack_button.Height = 76;
            stack_button.Style = (Style)this.FindResource(ButtonStyle);
            stack_button.Margin = new Thickness(60, 0, 0, 0);
            stack_button.Tag = tag;
            stack_button.IsChecked = false;

            main_canvas.Children.Add(stack_button);

            if (ShowSync)
            {
                // Only the NB and GamingOSD styles get the check box and bSync set; for "Others"
                // bSync stays false and SyncCheck is never shown.
                if (ButtonStyle == "Style_Button_GamingOSD" || ButtonStyle == "Style_Button_NB")
                {
                    bSync = true;

                    SyncCheck.Width = 38;
                    SyncCheck.Height = 38;
                    SyncCheck.Style = (Style)this.FindResource("Style_Button_Sync");
                    SyncCheck.Margin = new Thickness(124, -24, 0, 0);
                    SyncCheck.IsChecked = false;
                    SyncCheck.IsEnabled = false;
                    main_canvas.Children.Add(SyncCheck);
                }
            }
        }

        public void ModifyTag()
        {
            // For example, Tag "a|b|5|c" with iStartIndex -1 becomes "a|b|-2|c": field 2 takes the
            // counter rather than its own value minus one. Fields after the fourth are dropped.
            string[] sTags = ((string)stack_button.Tag).Split('|');
            iStartIndex--;
            sTags[2] = iStartIndex.ToString();

            stack_button.Tag = sTags[0] + "|" + sTags[1] + "|" + sTags[2] + "|" + sTags[3];

        }
    }
}
