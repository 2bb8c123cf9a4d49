using System;


using System.Windows;
using System.Windows.Media;



namespace UC_True_Color
{
    /// <summary>
    /// Window sizing and placement based on the current work area, scaled against a 2160-pixel-high
    /// reference.
    /// </summary>
    public static class C_ScreenView
    {
        /// <summary>
        /// Device pixels per WPF unit: 1.0 at 96 DPI, 1.5 at 144 DPI.
        /// </summary>
        internal static Double ScreenDPI = 1.0d;
        /// <summary>
        /// TransferWindowSize overwrites this with 0.95 each time it runs, so this starting value
        /// only holds until the first call.
        /// </summary>
        internal static Double DisplayMulti = 0.95 * 0.84;//PELRAVEL-47552
        //=======================
        //  Public
        //=======================
        public static void InitScreenDPI(Window In_Window)
        {
            //如果有碰到.NET QA Issue 可以修正此邏輯
            ScreenDPI = PresentationSource.FromVisual(In_Window).CompositionTarget.TransformToDevice.M11;
        }

        ///<summary>
        ///指定視窗寬度 , 會依據此寬度 與 比例為基準修正發現視窗高度
        ///</summary>
        public static Size TransferWindowSize(Window In_Window, Double Width, Double Height)
        {
            // Because this is reset on every call, earlier assignments elsewhere do not carry into
            // the size computed here.
            C_ScreenView.DisplayMulti = 0.95;
            // The requested height is scaled by the work-area height over 2160, then by 0.95. For
            // example, a work area 2088 high and Height 1000 give about 918.3.
            double height = SystemParameters.WorkArea.Height / 2160d * Height * C_ScreenView.DisplayMulti;
            // The width keeps the Width:Height ratio. Continuing the example with 1600:1000, it
            // comes to about 1469.3.
            double width = height * (Width / Height);
            // If the result is wider than the work area, both sides shrink by the same factor, so
            // the aspect ratio is kept and the width equals the work-area width.
            if (width > System.Windows.SystemParameters.WorkArea.Width)
            {
                double scale = System.Windows.SystemParameters.WorkArea.Width / width;
                width *= scale;
                height = width / (Width / Height);
            }
            // With a null window, only the computed size is returned.
            if (In_Window != null)
            {
                In_Window.Width = width;
                In_Window.Height = height;
            }
            return new Size(width, height);
        }

        /// <summary>
        /// An In_Left and In_Top of (0,0) mean "centre in the work area". Any other pair is used as
        /// an absolute position, so a window cannot be placed exactly at the origin through this
        /// method.
        /// </summary>
        public static void TransferWindowPosition(Window In_Window, Double In_Left, Double In_Top)
        {
            if (In_Window != null)
            {
                // Manual startup location is required, otherwise WPF would ignore the Left and Top
                // set below.
                In_Window.WindowStartupLocation = WindowStartupLocation.Manual;

                if (In_Left == 0 && In_Top == 0)
                {
                    // Width and Height are used because ActualWidth and ActualHeight are 0 before
                    // layout. A window with no set size (NaN) is not moved.
                    if (!double.IsNaN(In_Window.Width) && !double.IsNaN(In_Window.Height))
                    {
                        In_Window.Left = (SystemParameters.WorkArea.Width - In_Window.Width) / 2;
                        In_Window.Top = (SystemParameters.WorkArea.Height - In_Window.Height) / 2;
                    }
                }
                else
                {
                    In_Window.Left = In_Left;
                    In_Window.Top = In_Top;
                }
            }
        }

    }
}
