using System;

namespace UC_True_Color
{
    /// <summary>
    /// Computes the user gamma ramp from the customize values and loads it into the current
    /// monitor.
    /// </summary>
    public class ScenaMax
    {
        /// <summary>
        /// Each customize preset (types 0 to 3) computes the ramp from gamma, level (gain),
        /// brightness (offset) and contrast (slope about mid-grey), each on the customize sliders'
        /// scale of 0 to 10 with 5 neutral. The eye-rest slider's call (eyeCare) blends instead:
        /// ramp holds the eye-care curve and is left as it is, and the first value (the slider's
        /// level) moves the screen from the straight ramp (0) to that curve (100).
        /// </summary>
        public void CalculateRamp(ref Gdi32dll.RAMP ramp, int gamma, int level, int brightness, int contrast, int type, bool apply, bool eyeCare = false)
        {
            Gdi32dll.RAMP result = eyeCare ? new Gdi32dll.RAMP(0) : ramp;
            for (int i = 0; i < 256; i++)
            {
                double x = i / 255.0;
                if (eyeCare)
                {
                    result.Red[i] = Level(x + (ramp.Red[i] / 65535.0 - x) * gamma / 100.0);
                    result.Green[i] = Level(x + (ramp.Green[i] / 65535.0 - x) * gamma / 100.0);
                    result.Blue[i] = Level(x + (ramp.Blue[i] / 65535.0 - x) * gamma / 100.0);
                }
                else
                {
                    double y = Math.Pow(x, Math.Pow(2, (5 - gamma) / 5.0)) * (0.5 + level / 10.0) + (brightness - 5) / 10.0;
                    result.Red[i] = result.Green[i] = result.Blue[i] = Level((y - 0.5) * contrast / 5.0 + 0.5);
                }
            }
            if (apply)
                Apply(ref result);
        }

        private static ushort Level(double y)
        {
            return (ushort)Math.Round(Math.Min(1, Math.Max(0, y)) * 65535);
        }

        /// <summary>
        /// Loads the ramp into the DC of the monitor selected in the panel.
        /// </summary>
        private static void Apply(ref Gdi32dll.RAMP ramp)
        {
            if (C_Monitor.List_DesktopDC.Count == 0)
                C_Monitor.QueryDisplays();
            string name = DataCenter.MainEntry.UC_DetectedMonitorList[DataCenter.MainEntry.CurrentMonitorIndex].Split('#')[0];
            lock (C_Monitor.List_DesktopDC)
            {
                int index = C_Monitor.List_ControlName.IndexOf(name);
                if (index > -1)
                    Gdi32dll.ApplyDeviceGammaRamp(C_Monitor.List_DesktopDC[index], ref ramp, "ScenaMax:" + name);
            }
        }

        /// <summary>
        /// Turns off AdjustHdr's dynamic curve: its stepping starts over and its capture buffers
        /// are released.
        /// </summary>
        public void DisableDynamicHdr()
        {
            AdjustHdr.ResetIndex();
            AdjustHdr.ClearUp();
        }
    }
}
