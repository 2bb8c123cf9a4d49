/*
 * Declares the GDI calls used to capture the screen and set a display's gamma ramp, along with the
 * RAMP structure they exchange. ApplyDeviceGammaRamp wraps SetDeviceGammaRamp and keeps the last
 * DC and result for each source tag, so it writes a log line only when that outcome changes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UC_True_Color
{
    public static class Gdi32dll
    {
        //获取当前硬件设备的Gama RAMP结构体
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern bool SetDeviceGammaRamp(IntPtr hDC, ref RAMP lpRamp);
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetDeviceGammaRamp(IntPtr hDC, ref RAMP lpRamp);

        // 创建一个空白区域
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr CreateBitmap(int width, int height, uint planes, uint bitCount, byte[] lpvBits);

        // 创建一个空设备上下文环境
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr CreateCompatibleDC(IntPtr hSrcDC);

        // 创建指定设备上下文环境
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateDC(string lpszDriver, string lpszDevice, string lpszOutput, IntPtr lpInitData);

        // 删除指定设备上下文环境
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern bool DeleteDC(IntPtr hDC);

        // 将图形显示单位与指定设备上下文环境联系
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObj);

        // 删除对象
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern bool DeleteObject(IntPtr hObj);

        // 传送指定设备上下文内容
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern bool BitBlt(
                                          IntPtr hDestDC, // handle to destination device context
                                          int destX,      // x-coordinate of destination upper-left corner
                                          int destY,      // y-coordinate of destination upper-left corner
                                          int width,      // width of destination rectangle
                                          int height,     // height of destination rectangle
                                          IntPtr hSrcDC,    // handle to source device context
                                          int srcX,     // x-coordinate of source upper-left corner
                                          int srcY,     // y-coordinate of source upper-left corner
                                          uint dwRop    // raster operation code
        );
        /// <summary>
        /// Raster operation code for a plain copy of the source; callers cast it to uint for
        /// BitBlt.
        /// </summary>
        public static long SRCCOPY = 0xCC0020;
        /// <summary>
        /// Copies the bitmap's raw bits into lpvBits, which must hold at least cbBuffer bytes.
        /// </summary>
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetBitmapBits(
                                                    IntPtr hBmp,    // handle to bitmap
                                                    uint cbBuffer,  // number of bytes to copy
                                                    byte[] lpvBits    // buffer to receive bits
        );
        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern bool SetBitmapBits(
                                                    IntPtr hBmp,    // handle to bitmap
                                                    uint cbBuffer,  // number of bytes to copy
                                                    byte[] lpvBits    // buffer to receive bits
        );

        /// <summary>
        /// Marshaled as three consecutive blocks of 256 16-bit entries (red, green, blue), the
        /// 768-word layout that SetDeviceGammaRamp and GetDeviceGammaRamp read and write.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RAMP
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public ushort[] Red;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public ushort[] Green;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public ushort[] Blue;
            /// <summary>
            /// default(RAMP) leaves all three arrays null, so ramps are built with this
            /// constructor; its argument is not used.
            /// </summary>
            public RAMP(int init = 0)
            {
                Red = new ushort[256];
                Green = new ushort[256];
                Blue = new ushort[256];
            }
            /// <summary>
            /// Stores the given arrays as they are; each needs 256 entries to fill its marshaled
            /// block.
            /// </summary>
            public RAMP(ushort[] _Red, ushort[] _Green, ushort[] _Blue)
            {
                Red = _Red;
                Green = _Green;
                Blue = _Blue;
            }
        }

        /// <summary>
        /// Last DC and result for each source tag; the dictionary is also the lock object for
        /// ApplyDeviceGammaRamp.
        /// </summary>
        private static readonly Dictionary<string, Tuple<IntPtr, bool>> GammaResults = new Dictionary<string, Tuple<IntPtr, bool>>();

        /// <summary>
        /// The gamma call runs outside the lock, and only the record check and update are
        /// serialized. A line is logged the first time a tag is seen and whenever its DC or result
        /// differs from the previous call, so a steady success or failure is logged once. Returns
        /// the SetDeviceGammaRamp result.
        /// </summary>
        internal static bool ApplyDeviceGammaRamp(IntPtr deviceContext, ref RAMP ramp, string source)
        {
            var result = SetDeviceGammaRamp(deviceContext, ref ramp);

            lock (GammaResults)
            {
                if (!GammaResults.TryGetValue(source, out var previous) || previous.Item1 != deviceContext || previous.Item2 != result)
                {
                    CS_CommonAPI.Log.LibLogWriter($"[IMS#669576] Gamma source={source}, DC=0x{deviceContext.ToInt64():X}, result={result}", false);
                }

                GammaResults[source] = Tuple.Create(deviceContext, result);

                return result;
            }
        }
    }
}
