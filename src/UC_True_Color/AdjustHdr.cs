/*
 * Builds 256 byte lookup tables from two piecewise cubic tone curves, then picks one for each
 * frame by how dark the middle band of a four-byte-per-pixel image is. InitHdr must run first,
 * because it fills the curves, their composition, the blended curve list, the byte table list and
 * the darkness-to-index map in order, and each step reads the ones before it. HdrToTable samples
 * an image, moves a remembered table index toward its target by at most ten per call, and copies
 * that table out. HdrToBuffer and HdrToPixels apply the table to pixels, while SetGamma captures
 * the current monitor and turns the table into a device gamma ramp. All state is static and shared
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CS_CommonAPI;

namespace UC_True_Color
{
    public static class AdjustHdr
    {
        /// <summary>
        /// Size of every curve and table; indexes are 8-bit channel values 0..255.
        /// </summary>
        private const int curveLines = 256;
        /// <summary>
        /// Table 1 and table 2 are the two base curves; the mix holds table 2 applied to table 1's
        /// output, the strongest adjustment.
        /// </summary>
        private static float[] m_curveTable1 = new float[curveLines], m_curveTable2 = new float[curveLines], m_curveTableMix = new float[curveLines];
        /// <summary>
        /// 256 float curves; entry i blends table 1 toward the identity by (256 - i)/256 before
        /// table 2 is applied.
        /// </summary>
        private static List<float[]> m_listCurveTables = new List<float[]>();
        /// <summary>
        /// Byte copies of the mix and of table 2; the list below holds these same arrays as its
        /// first and last entries.
        /// </summary>
        private static byte[] m_hdrTableDark = new byte[curveLines], m_hdrTableLight = new byte[curveLines];
        /// <summary>
        /// 256 byte tables ordered from strongest (index 0) to table 2 alone (index 255);
        /// HdrToTable picks one by index.
        /// </summary>
        private static List<byte[]> m_listHdrTables = new List<byte[]>();
        private static byte luma;
        /// <summary>
        /// Maps the dark ratio, scaled to 0..1023, onto an index into the table list.
        /// </summary>
        private static int[] m_darkMappingIndex = new int[1024];
        /// <summary>
        /// Share of sampled pixels whose green byte is below 96, from the latest HdrToTable call.
        /// </summary>
        private static double darkRatio;
        /// <summary>
        /// Output tables for the main path and the preview path, kept apart so a preview does not
        /// change what GetBufferedTable returns.
        /// </summary>
        private static byte[] m_bufferedTable = new byte[curveLines], m_previewBuffered = new byte[curveLines];
        private static double[] histNorm = new double[3];
        /// <summary>
        /// Per-value counts of sampled green bytes; hist sums them into three bins of 32 values
        /// (0-31, 32-63, 64-95).
        /// </summary>
        private static int[] histogram = new int[256];
        private static int[] hist = new int[3];
        /// <summary>
        /// Index picked by the last main-path call; -1 means none yet, so the next call jumps
        /// straight to its target.
        /// </summary>
        private static int lastIndex = -1;
        /// <summary>
        /// Same role as lastIndex, but for preview calls.
        /// </summary>
        private static int previewIndex = -1;
        /// <summary>
        /// Largest change of table index per call, so the chosen table drifts toward the target
        /// instead of jumping.
        /// </summary>
        private const int hdrTableSwitchCount = 10;
        /// <summary>
        /// Fills contrastTable[x_start..x_dest] with the cubic through the four given points in
        /// Lagrange form: each factor (k0, p, k1, k2) is a point's y divided by the product of its
        /// x distances to the other three, so at j equal to one point's x every other term is zero
        /// and the sum is that point's y. The four x values must all differ, or a factor divides by
        /// zero. Values are clamped to 0..255, only integer j below tableSize are written, and
        /// other entries are left as they were.
        /// </summary>
        private static void GenerateContrastTable(
                           float x_start,
                           float y_start,
                           float x_dest,
                           float y_dest,
                           float x_mid1, float y_mid1,
                           float x_mid2, float y_mid2,
                           float[] contrastTable, int tableSize)
        {
            //"Generate a curve point
            //x_start/y_start: Start coordinate
            //x_dest/y_dest: Destination coordinate
            //x_mid1/y_mid1,x_mid2/y_mid2: Coordinate of another two points
            //conTable:  table used to hold x,y coordinate
            float xx;
            float k;
            float k0;

            float p;
            float k1;
            float k2;
            float k3;

            xx = 0;
            k = (x_start - x_dest) * (x_start - x_mid1);
            k *= x_start - x_mid2;
            k0 = y_start / k;
            p = (x_dest - x_start) * (x_dest - x_mid1);
            p *= x_dest - x_mid2;
            p = y_dest / p;
            k1 = (x_mid1 - x_start) * (x_mid1 - x_dest);
            k1 *= x_mid1 - x_mid2;
            k1 = y_mid1 / k1;
            k2 = (x_mid2 - x_start) * (x_mid2 - x_dest);
            k2 *= x_mid2 - x_mid1;
            k2 = y_mid2 / k2;

            // j starts at x_start truncated to int; with integer end points the first and last
            // entries equal the end points' y, e.g. table 1 gets 0 at j = 0 and 144 at j = 128.
            for (int j = (int)x_start; (j <= x_dest) && (j < tableSize); j++)
            {
                // Zeroing then adding means a later segment that shares an end point overwrites
                // the earlier value there; both segments pass through that point.
                contrastTable[j] = 0;
                k = (j - x_dest) * (j - x_mid1);
                k *= j - x_mid2;
                k *= k0;
                xx += k;

                k = (j - x_start) * (j - x_mid1);
                k *= j - x_mid2;
                k *= p;
                xx += k;

                k = (j - x_start) * (j - x_dest);
                k *= j - x_mid2;
                k *= k1;
                xx += k;

                k = (j - x_start) * (j - x_dest);
                k *= j - x_mid1;
                k *= k2;
                xx += k;

                // Clamping keeps each entry a valid index for UniteCurve and a valid byte for the
                // HDR tables.
                if (xx < 0)
                {
                    xx = 0;
                }
                if (xx > 255)
                {
                    xx = 255;
                }

                contrastTable[j] += xx;
                xx = 0;
            }
        }

        /// <summary>
        /// Fixed control points: table 1 is two cubic segments, 0..128 and 129..255, and table 2 is
        /// three, meeting at (128,128) and (190,195); the curves run from (0,0) to (255,255).
        /// </summary>
        private static void BuildMappingCurve(float[] table1, float[] table2, int tableSize) //构建曲线
        {
            #region 绘制表1
            //点1-点2
            GenerateContrastTable(0, 0,
                                  128, 144,
                                  30, 64,
                                  98, 128,
                                  table1, tableSize);
            //点3-点4
            GenerateContrastTable(129, 145,
                                  255, 255,
                                  162, 162,
                                  250, 249,
                                  table1, tableSize);
            #endregion

            #region 绘制表2

            //点1-点2
            GenerateContrastTable(0, 0,
                                  128, 128,
                                  48, 34,
                                  78, 66,
                                  table2, tableSize);

            //点3-点4
            GenerateContrastTable(128, 128,
                                  190, 195,
                                  144, 150,
                                  168, 176,
                                  table2, tableSize);

            //点5-点6
            GenerateContrastTable(190, 195,
                                  255, 255,
                                  210, 212,
                                  230, 231,
                                  table2, tableSize);
            #endregion
        }

        /// <summary>
        /// Same segment end points as the fixed overload, but each segment's two interior points
        /// come from the lists, in segment order: curve1pts needs at least 4 points and curve2pts
        /// at least 6. Their x values must differ from each other and from the segment's ends.
        /// </summary>
        private static void BuildMappingCurve(float[] table1, float[] table2, int tableSize, ref List<Point> curve1pts, ref List<Point> curve2pts)
        {
            #region 绘制表1
            //点1-点2
            GenerateContrastTable(0, 0,
                                  128, 144,
                                  (float)curve1pts[0].X, (float)curve1pts[0].Y,
                                  (float)curve1pts[1].X, (float)curve1pts[1].Y,
                                  table1, tableSize);
            //点3-点4
            GenerateContrastTable(129, 145,
                                  255, 255,
                                  (float)curve1pts[2].X, (float)curve1pts[2].Y,
                                  (float)curve1pts[3].X, (float)curve1pts[3].Y,
                                  table1, tableSize);
            #endregion

            #region 绘制表2

            //点1-点2
            GenerateContrastTable(0, 0,
                                  128, 128,
                                  (float)curve2pts[0].X, (float)curve2pts[0].Y,
                                  (float)curve2pts[1].X, (float)curve2pts[1].Y,
                                  table2, tableSize);

            //点3-点4
            GenerateContrastTable(128, 128,
                                  190, 195,
                                  (float)curve2pts[2].X, (float)curve2pts[2].Y,
                                  (float)curve2pts[3].X, (float)curve2pts[3].Y,
                                  table2, tableSize);

            //点5-点6
            GenerateContrastTable(190, 195,
                                  255, 255,
                                  (float)curve2pts[4].X, (float)curve2pts[4].Y,
                                  (float)curve2pts[5].X, (float)curve2pts[5].Y,
                                  table2, tableSize);
            #endregion
        }

        /// <summary>
        /// Composes the curves as mixedTable[i] = secondTable[firstTable[i]], truncating the first
        /// value to an index; e.g. firstTable[100] = 115.7 gives secondTable[115]. firstTable
        /// values must lie in 0..tableSize-1.
        /// </summary>
        private static void UniteCurve(float[] firstTable, float[] secondTable, ref float[] mixedTable, int tableSize) //融合曲线
        {
            //firstTable数组指向位置为下标，从1024张表中取出最终表
            for (int i = 0; i < tableSize; i++)
            {
                mixedTable[i] = secondTable[(int)(firstTable[i])];
            }
        }

        /// <summary>
        /// For each i, valueTable[j] = j + (table1[j] - j) * (256 - i) / 256 mixes table 1 with the
        /// identity, and table 2 is then applied. i = 0 gives table 1 itself, so entry 0 equals the
        /// mix. Example at j = 128, where table 1 is 144: i = 0 gives 144, i = 128 gives 136, i =
        /// 255 gives 128.0625, which indexes 128. Each value lies between j and table1[j], so it
        /// stays a valid index. valueTable is reused, but each list entry is a new array.
        /// </summary>
        private static void BuildCurveTableList()//构建表
        {
            float[] valueTable = new float[curveLines];
            m_listCurveTables.Clear();
            float ratio;
            for (int i = 0; i < curveLines; i++)
            {
                float[] newTable = new float[curveLines];
                for (int j = 0; j < curveLines; j++)
                {
                    ratio = (m_curveTable1[j] - j) / curveLines;
                    valueTable[j] = j + ratio * (curveLines - i);
                }
                UniteCurve(valueTable, m_curveTable2, ref newTable, curveLines);
                m_listCurveTables.Add(newTable);
            }
        }

        /// <summary>
        /// Must run after BuildCurveTableList and the mix: entry 0 is the mix and entry 255 is
        /// table 2, both truncated to bytes, and entries 1..254 are byte copies of the matching
        /// blended curves, giving 256 tables.
        /// </summary>
        private static void BuildHdrTableList() //构建HDRTable
        {
            m_listHdrTables.Clear();
            for (int i = 0; i < curveLines; i++)
            {
                m_hdrTableDark[i] = (byte)m_curveTableMix[i];
                m_hdrTableLight[i] = (byte)m_curveTable2[i];
            }

            m_listHdrTables.Add(m_hdrTableDark);

            for (int i = 1; i < curveLines - 1; i++)
            {
                byte[] hdrTable = new byte[curveLines];
                for (int j = 0; j < curveLines; j++)
                {
                    hdrTable[j] = (byte)m_listCurveTables[i][j];
                }
                m_listHdrTables.Add(hdrTable);
            }
            m_listHdrTables.Add(m_hdrTableLight);
        }

        /// <summary>
        /// Entry i works out to 256 - (i - 512), because dividing by 0.0009765625 multiplies by
        /// 1024, and it is then clamped to 0..255. So i up to 513 gives 255, i of 768 or more gives
        /// 0, and i = 613 gives 155. A dark ratio of one half or less picks table 2 alone, and one
        /// above 0.75 picks the strongest table.
        /// </summary>
        private static void BuildDarkMappingIndex()
        {//0-1023
            for (int i = 0; i < 1024; i++)
            {
                m_darkMappingIndex[i] = curveLines - (int)((i / 1024.0 - 0.5) / 0.0009765625);
                m_darkMappingIndex[i] = Math.Min(Math.Max(m_darkMappingIndex[i], 0), curveLines - 1);
            }
        }

        /// <summary>
        /// Builds every table from the fixed control points; it must run before any HdrToTable
        /// call.
        /// </summary>
        internal static void InitHdr()
        {
            BuildMappingCurve(m_curveTable1, m_curveTable2, curveLines);
            UniteCurve(m_curveTable1, m_curveTable2, ref m_curveTableMix, curveLines);
            BuildCurveTableList();
            BuildHdrTableList();
            BuildDarkMappingIndex();
        }

        /// <summary>
        /// Same build as InitHdr() but with interior points from the lists; rebuilding leaves
        /// lastIndex and previewIndex as they were.
        /// </summary>
        internal static void InitHdr(ref List<Point> curve1pts, ref List<Point> curve2pts)
        {
            BuildMappingCurve(m_curveTable1, m_curveTable2, curveLines, ref curve1pts, ref curve2pts);
            UniteCurve(m_curveTable1, m_curveTable2, ref m_curveTableMix, curveLines);
            BuildCurveTableList();
            BuildHdrTableList();
            BuildDarkMappingIndex();
        }

        /// <summary>
        /// Picks a table for an image of width*height pixels stored four bytes each, green second,
        /// and copies it into table, which needs at least 256 entries. Rows 3/8 to 5/8 of the
        /// height are sampled every 128 bytes (every 32nd pixel); the share of samples below 96 is
        /// mapped through m_darkMappingIndex to a target index. The band must hold at least one
        /// sample for the ratio to be defined. isForPreview selects which remembered index is
        /// stepped.
        /// </summary>
        internal static void HdrToTable(ref byte[] buffer, int width, int height, ref byte[] table, bool isForPreview = false)
        {
            int bufferBlock = width * 4;
            // Work arrays are reallocated on each call, so counts never carry over from an earlier
            // image.
            histNorm = new double[3];
            histogram = new int[curveLines];
            hist = new int[3];

            //统计
            int cnt = 0;
            // bufferBlock and 128 are both multiples of 4, so y stays on a pixel's first byte and
            // y + 1 is its green byte. Example: 1920 by 1080 covers rows 405 to 674, giving 16,200
            // samples.
            for (int y = bufferBlock * (3 * height / 8); y < bufferBlock * (5 * height / 8); y += 128)
            {
                luma = buffer[y + 1]; //绿色的亮度最能体现灰度信息
                histogram[luma]++;
                cnt++;
            }

            // Bin i sums histogram[32i .. 32i + 31], so the three bins together cover green values
            // 0..95.
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < curveLines / 8; j++)
                {
                    hist[i] += histogram[i * curveLines / 8 + j];
                }
            }

            double _cnt = 1.0 / cnt;
            for (int i = 0; i < 3; i++)
            {
                histNorm[i] = hist[i] * _cnt;
            }

            darkRatio = histNorm[0] + histNorm[1] + histNorm[2];
            if (darkRatio > 1)
            {
                darkRatio = 1.0;
            }

            // darkRatio * 1023 truncates into 0..1023; e.g. a ratio of 0.6 gives 613, which maps
            // to index 155.
            int curIndex = m_darkMappingIndex[(int)(darkRatio * 1023d)];

            // Both branches apply one rule to their own index: take the target on first use,
            // otherwise step at most 10 toward it. Example: remembered 100 and target 150 give
            // 110, then 120 on the next call; a target of 105 gives 105 at once.
            if (isForPreview)
            {
                if (previewIndex == -1)
                {
                    previewIndex = curIndex;
                }
                else if (curIndex > previewIndex + hdrTableSwitchCount)
                {
                    previewIndex += hdrTableSwitchCount;
                }
                else if (curIndex < previewIndex - hdrTableSwitchCount)
                {
                    previewIndex -= hdrTableSwitchCount;
                }
                else
                {
                    previewIndex = curIndex;
                }

                if (previewIndex > curveLines - 1)
                {
                    previewIndex = curveLines - 1;
                }
                if (previewIndex < 0)
                {
                    previewIndex = 0;
                }
                Array.Copy(m_listHdrTables[previewIndex], table, curveLines);
            }
            else
            {
                if (lastIndex == -1)
                {
                    lastIndex = curIndex;
                }
                else if (curIndex > lastIndex + hdrTableSwitchCount)
                {
                    lastIndex += hdrTableSwitchCount;
                }
                else if (curIndex < lastIndex - hdrTableSwitchCount)
                {
                    lastIndex -= hdrTableSwitchCount;
                }
                else
                {
                    lastIndex = curIndex;
                }

                if (lastIndex > curveLines - 1)
                {
                    lastIndex = curveLines - 1;
                }
                if (lastIndex < 0)
                {
                    lastIndex = 0;
                }
                Array.Copy(m_listHdrTables[lastIndex], table, curveLines);
            }
        }

        /// <summary>
        /// Picks the main-path table, then remaps the first three bytes of each pixel in place and
        /// leaves every fourth byte unchanged; buffer must hold at least width*height*4 bytes.
        /// </summary>
        internal static void HdrToBuffer(ref byte[] buffer, int width, int height)
        {
            HdrToTable(ref buffer, width, height, ref m_bufferedTable);
            int index = 0;
            for (int i = 0; i < width * height; i++)
            {
                // C# fixes the target element buffer[index] before evaluating the right side, so
                // each byte is written back where it was read, and index then advances.
                buffer[index] = m_bufferedTable[buffer[index++]];//Blue
                buffer[index] = m_bufferedTable[buffer[index++]];//Green
                buffer[index] = m_bufferedTable[buffer[index++]];//Red
                ++index; //skip alpha
            }
        }

        /// <summary>
        /// Unpacks the low three bytes of each int into a four-byte-per-pixel buffer with the
        /// fourth byte set to 255, picks a preview or main-path table, and repacks each pixel with
        /// all four bytes remapped. pixels.Length should equal width*height, because sampling finds
        /// the middle band from those sizes.
        /// </summary>
        internal static void HdrToPixels(ref int[] pixels, int width, int height, bool isForPreview = false)
        {
            byte[] buffer = new byte[pixels.Length * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                buffer[i * 4 + 0] = (byte)(pixels[i] & 0x000000FF);
                buffer[i * 4 + 1] = (byte)((pixels[i] & 0x0000FF00) >> 8);
                buffer[i * 4 + 2] = (byte)((pixels[i] & 0x00FF0000) >> 16);
                buffer[i * 4 + 3] = 255;
            }

            if (isForPreview)
            {
                HdrToTable(ref buffer, width, height, ref m_previewBuffered, true);

                for (int i = 0; i < pixels.Length; i++)
                {
                    // The fourth byte, 255 after unpacking, also goes through the table, so every
                    // result's top byte is table[255]; times 256^3 it wraps into the sign bit in
                    // unchecked arithmetic, which gives the same bits as a shift.
                    pixels[i] =
                    m_previewBuffered[buffer[i * 4]] +
                    m_previewBuffered[buffer[i * 4 + 1]] * 256 +
                    m_previewBuffered[buffer[i * 4 + 2]] * 256 * 256 +
                    m_previewBuffered[buffer[i * 4 + 3]] * 256 * 256 * 256;
                }
            }
            else
            {
                HdrToTable(ref buffer, width, height, ref m_bufferedTable);

                for (int i = 0; i < pixels.Length; i++)
                {
                    pixels[i] = 
                    m_bufferedTable[buffer[i * 4]] + 
                    m_bufferedTable[buffer[i * 4 + 1]] * 256 + 
                    m_bufferedTable[buffer[i * 4 + 2]] * 256 * 256 +
                    m_bufferedTable[buffer[i * 4 + 3]] * 256 * 256 * 256;
                }
            }
        }

        /// <summary>
        /// Copies the table picked by the last main-path call (HdrToBuffer, HdrToPixels without
        /// preview, or SetGamma).
        /// </summary>
        internal static void GetBufferedTable(ref byte[] table)
        {
            Array.Copy(m_bufferedTable, table, curveLines);
        }

        /// <summary>
        /// index must be 0..255; the curve is returned as floats, before truncation to bytes.
        /// </summary>
        internal static void GetListCurveTable(float[] table, int index)
        {
            Array.Copy(m_listCurveTables[index], table, curveLines);
        }

        /// <summary>
        /// Clears only the main-path index, so the next main-path call jumps straight to its
        /// target.
        /// </summary>
        internal static void ResetIndex()
        {
            lastIndex = -1;
        }

        #region SetGamma
        /// <summary>
        /// Capture state for SetGamma: a 32-bit memory bitmap the size of the work area, selected
        /// into a memory DC, plus a byte buffer for its pixels.
        /// </summary>
        private static int m_nScreenWidth = 0, m_nScreenHeight = 0;
        private static IntPtr m_hDesktopDC = IntPtr.Zero, m_hMemDC = IntPtr.Zero, m_hMemBmp = IntPtr.Zero, m_OldObj = IntPtr.Zero;
        private static byte[] m_pMemBuffer = null;
        /// <summary>
        /// One ramp reused on every SetGamma call; its arrays are allocated once here.
        /// </summary>
        private static Gdi32dll.RAMP m_wSetRamp = new Gdi32dll.RAMP(0);
        /// <summary>
        /// Must run before SetGamma. The work area size sets how much of the monitor is captured,
        /// and the previously selected object is kept so ClearUp can restore it.
        /// </summary>
        internal static void InitData()
        {
            m_nScreenWidth = (int)SystemParameters.WorkArea.Width;
            m_nScreenHeight = (int)SystemParameters.WorkArea.Height;
            m_hDesktopDC = User32dll.GetDC(IntPtr.Zero);
            m_hMemBmp = Gdi32dll.CreateBitmap(m_nScreenWidth, m_nScreenHeight, 1, 32, null);
            m_hMemDC = Gdi32dll.CreateCompatibleDC(m_hDesktopDC);
            m_OldObj = Gdi32dll.SelectObject(m_hMemDC, m_hMemBmp);
            m_pMemBuffer = new byte[m_nScreenWidth * m_nScreenHeight * 4];
        }
        /// <summary>
        /// m_pMemBuffer acts as the initialized flag, so a repeat call or a call before InitData
        /// does nothing. The old object is selected back first, because GDI does not delete a
        /// bitmap that is still selected into a DC.
        /// </summary>
        internal static void ClearUp()
        {
            if (m_pMemBuffer == null)
                return;
            Gdi32dll.SelectObject(m_hMemDC, m_OldObj);
            Gdi32dll.DeleteObject(m_hMemBmp);
            Gdi32dll.DeleteDC(m_hMemDC);
            m_pMemBuffer = null;
        }
        /// <summary>
        /// Copies the current monitor into the memory bitmap, reads its pixels in the layout
        /// HdrToTable expects, picks the main-path table and writes it as that monitor's gamma
        /// ramp. Nothing happens when that monitor's memory DC entry is zero.
        /// </summary>
        internal static void SetGamma()
        {
            if (C_Monitor.List_m_hMemDC[DataCenter.MainEntry.CurrentMonitorIndex] != IntPtr.Zero)
            {
                Gdi32dll.BitBlt(m_hMemDC, 0, 0, m_nScreenWidth, m_nScreenHeight, C_Monitor.List_DesktopDC[DataCenter.MainEntry.CurrentMonitorIndex], 0, 0, (uint)Gdi32dll.SRCCOPY);
                Gdi32dll.GetBitmapBits(m_hMemBmp, (uint)(m_nScreenWidth * m_nScreenHeight * 4), m_pMemBuffer);
                HdrToTable(ref m_pMemBuffer, m_nScreenWidth, m_nScreenHeight, ref m_bufferedTable);

                for (int i = 0; i < curveLines; i++)
                {
                    // Each output byte becomes (value + 1) * 256, capped at 65535, for all three
                    // channels; e.g. 0 gives 256, 127 gives 32768, and 255 gives 65536, which is
                    // capped to 65535.
                    m_wSetRamp.Red[i] = m_wSetRamp.Green[i] = m_wSetRamp.Blue[i] = (ushort)Math.Min(65535, Math.Max(0, (m_bufferedTable[i] + 1)) * 256);
                }
                // The source tag carries the monitor index, so repeated outcomes are logged once
                // per monitor.
                Gdi32dll.ApplyDeviceGammaRamp(C_Monitor.List_DesktopDC[DataCenter.MainEntry.CurrentMonitorIndex], ref m_wSetRamp, "AdjustHdr.cs:" + DataCenter.MainEntry.CurrentMonitorIndex.ToString());
            }
            
        }
        #endregion
    }
}
