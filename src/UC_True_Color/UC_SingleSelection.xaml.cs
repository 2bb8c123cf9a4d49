/*
 * Declares two selection enums: RGBSelection picks no channel (-1), all channels (0) or one of
 * red, green or blue (1 to 3), and SceneSelection numbers five scenes 1 to 5.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Security;
using System.Management;

namespace UC_True_Color
{
    public enum RGBSelection
    {
        NONE = -1,
        ALL = 0,
        RED = 1,
        GREEN = 2,
        BLUE = 3,
    }

    public enum SceneSelection
    {
        STANDARD = 1,
        CINEMA = 2,
        EYECARE = 3,
        GAMING = 4,
        CUSTOM = 5,
    }
}
