/*
 * Drives the eye-rest dimming slider. Each slider value is written into entry 3 of the shared
 * DataCenter.EyeRestOptionValues table and turned into a gamma ramp by
 * DataCenter._ScenaMax.CalculateRamp, which receives rampEyeCare by reference. Value changes go
 * through a thread-pool task back onto the control's dispatcher, so the ramp is computed and the
 * value recorded on the UI thread after the event handler has returned. Button releases and the
 * end of a drag only record the current value through DataCenter.MainEntry. The handlers rely on
 * the constructor having allocated every entry of the option table.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace UC_True_Color
{
    /// <summary>
    /// UC_EyeRest_Slider.xaml 的交互逻辑
    /// </summary>
    public partial class UC_EyeRest_Slider : UserControl
    {
        /// <summary>
        /// Ramp buffer passed by reference to CalculateRamp on every apply. It is built from three
        /// ushort tables, one per constructor argument. Because it is passed by ref, CalculateRamp
        /// may rewrite or replace it, so after the first apply its contents need not match these
        /// literals.
        /// </summary>
        public Gdi32dll.RAMP rampEyeCare = new Gdi32dll.RAMP(
        new ushort[]    {  257, 308, 419, 547, 584, 810, 934, 1170, 1392, 1624, 1885, 2046, 2236, 2451, 2669, 2883, 3075, 3296, 3507, 3716,
                           3940, 4155, 4350, 4565, 4768, 4983, 5197, 5412, 5617, 5833, 6042, 6261, 6480, 6692, 6909, 7124, 7335, 7550, 7765, 7983,
                           8204, 8419, 8636, 8855, 9076, 9293, 9514, 9732, 9956, 10176, 10402, 10620, 10846, 11069, 11295, 11518, 11746, 11974, 12201, 12429,
                           12658, 12886, 13119, 13350, 13583, 13816, 14052, 14288, 14522, 14761, 15000, 15238, 15478, 15721, 15964, 16206, 16454, 16702, 16949, 17198,
                           17451, 17704, 17956, 18212, 18469, 18728, 18990, 19250, 19515, 19779, 20047, 20316, 20587, 20858, 21136, 21411, 21692, 21971, 22257, 22542,
                           22832, 23120, 23415, 23710, 24010, 24309, 24615, 24920, 25230, 25544, 25862, 26182, 26506, 26837, 27174, 27514, 27863, 28219, 28581, 28949,
                           29325, 29704, 30095, 30486, 30882, 31282, 31687, 32094, 32501, 32898, 33290, 33670, 34045, 34409, 34768, 35116, 35462, 35796, 36125, 36447,
                           36764, 37072, 37376, 37675, 37972, 38263, 38551, 38834, 39112, 39387, 39658, 39924, 40186, 40443, 40696, 40945, 41191, 41431, 41669, 41903,
                           42132, 42356, 42577, 42796, 43013, 43226, 43436, 43643, 43845, 44043, 44239, 44431, 44620, 44807, 44998, 45189, 45383, 45579, 45780, 45985,
                           46196, 46411, 46631, 46857, 47088, 47323, 47567, 47817, 48076, 48342, 48616, 48893, 49177, 49463, 49756, 50047, 50341, 50634, 50928, 51222,
                           51518, 51813, 52112, 52413, 52717, 53022, 53330, 53633, 53925, 54204, 54471, 54724, 54968, 55199, 55420, 55630, 55832, 56027, 56218, 56407,
                           56598, 56787, 56977, 57165, 57354, 57542, 57731, 57918, 58106, 58292, 58480, 58669, 58859, 59048, 59238, 59427, 59617, 59811, 60017, 60233,
                           60466, 60713, 60976, 61250, 61534, 61828, 62136, 62454, 62787, 63133, 63494, 63869, 64261, 64668, 65094, 65535},
        new ushort[]    {  257, 316, 445, 756, 1044, 1315, 1532, 1736, 2008, 2235, 2453, 2699, 2933, 3158, 3391, 3609, 3849, 4069, 4303, 4522,
                           4749, 4971, 5196, 5416, 5638, 5868, 6087, 6316, 6535, 6760, 6988, 7206, 7431, 7654, 7880, 8100, 8325, 8550, 8778, 9002,
                           9226, 9454, 9682, 9904, 10131, 10359, 10590, 10817, 11045, 11278, 11505, 11740, 11970, 12205, 12439, 12673, 12912, 13148, 13382, 13624,
                           13863, 14103, 14342, 14587, 14830, 15079, 15325, 15572, 15823, 16074, 16327, 16583, 16837, 17095, 17354, 17616, 17876, 18140, 18408, 18676,
                           18948, 19221, 19495, 19773, 20051, 20334, 20619, 20904, 21194, 21487, 21784, 22081, 22382, 22686, 22994, 23305, 23618, 23935, 24256, 24580,
                           24908, 25241, 25579, 25921, 26265, 26616, 26971, 27332, 27695, 28066, 28443, 28828, 29216, 29610, 29999, 30390, 30775, 31159, 31543, 31924,
                           32304, 32683, 33053, 33419, 33777, 34130, 34479, 34819, 35155, 35475, 35790, 36100, 36401, 36697, 36986, 37268, 37543, 37815, 38080, 38341,
                           38596, 38845, 39090, 39329, 39563, 39794, 40020, 40241, 40457, 40669, 40878, 41086, 41294, 41502, 41711, 41919, 42127, 42334, 42540, 42746,
                           42953, 43158, 43363, 43567, 43772, 43975, 44184, 44394, 44610, 44828, 45049, 45275, 45505, 45738, 45975, 46215, 46460, 46708, 46962, 47220,
                           47484, 47753, 48027, 48307, 48592, 48880, 49166, 49449, 49730, 50008, 50283, 50558, 50829, 51099, 51366, 51632, 51895, 52156, 52415, 52672,
                           52928, 53179, 53422, 53658, 53886, 54107, 54322, 54532, 54735, 54933, 55127, 55322, 55519, 55719, 55923, 56130, 56340, 56553, 56770, 56990,
                           57214, 57440, 57669, 57902, 58138, 58375, 58613, 58852, 59092, 59333, 59575, 59818, 60065, 60320, 60583, 60852, 61126, 61397, 61664, 61925,
                           62182, 62434, 62680, 62921, 63158, 63391, 63620, 63846, 64070, 64290, 64506, 64719, 64928, 65135, 65339, 65535},
        new ushort[]    {  128, 154, 215, 366, 507, 638, 743, 842, 974, 1084, 1189, 1308, 1422, 1530, 1643, 1748, 1865, 1971, 2229, 2455,
                           2672, 2875, 3074, 3266, 3455, 3647, 3832, 4024, 4207, 4394, 4581, 4765, 4950, 5134, 5320, 5503, 5691, 5878, 6066, 6253,
                           6440, 6629, 6820, 7007, 7197, 7389, 7582, 7774, 7967, 8163, 8358, 8558, 8754, 8954, 9154, 9357, 9561, 9765, 9968, 10177,
                           10385, 10594, 10804, 11018, 11232, 11450, 11667, 11886, 12109, 12332, 12558, 12785, 13014, 13246, 13479, 13715, 13951, 14191, 14435, 14679,
                           14927, 15178, 15430, 15686, 15944, 16206, 16470, 16737, 17008, 17282, 17561, 17841, 18125, 18413, 18705, 19002, 19301, 19605, 19914, 20227,
                           20544, 20866, 21194, 21527, 21865, 22208, 22558, 22913, 23274, 23636, 23994, 24347, 24695, 25038, 25372, 25705, 26036, 26368, 26698, 27027,
                           27355, 27682, 28004, 28324, 28638, 28951, 29261, 29565, 29868, 30199, 30522, 30840, 31148, 31450, 31745, 32033, 32313, 32589, 32858, 33122,
                           33380, 33633, 33880, 34122, 34359, 34593, 34826, 35058, 35291, 35526, 35762, 36001, 36244, 36491, 36741, 36996, 37254, 37517, 37785, 38060,
                           38343, 38632, 38928, 39223, 39516, 39806, 40097, 40385, 40674, 40963, 41251, 41539, 41826, 42114, 42402, 42695, 42998, 43305, 43610, 43907,
                           44201, 44489, 44774, 45055, 45332, 45605, 45873, 46135, 46393, 46645, 46892, 47136, 47375, 47611, 47843, 48075, 48306, 48535, 48763, 48990,
                           49215, 49438, 49655, 49869, 50077, 50282, 50483, 50681, 50875, 51065, 51253, 51441, 51629, 51818, 52010, 52206, 52406, 52612, 52824, 53044,
                           53273, 53509, 53754, 54010, 54276, 54555, 54846, 55152, 55474, 55815, 56174, 56548, 56941, 57357, 57802, 58277, 58786, 59331, 59903, 60467,
                           61028, 61584, 62102, 62572, 62989, 63344, 63649, 63922, 64171, 64401, 64611, 64809, 64999, 65177, 65347, 65515});
        public UC_EyeRest_Slider()
        {
            
            // Loads the XAML, so _slider and the event hookups exist before any handler can fire.
            this.InitializeComponent();
            //初始化
            for (int i = 0; i < DataCenter.EyeRestOptionValues.Length; i++)
            {
                // Every entry of the shared table is replaced with a fresh four-int array,
                // discarding any stored values, so constructing another instance of this control
                // resets all options.
                DataCenter.EyeRestOptionValues[i] = new int[4];
                // Index 0 defaults to 100 and indices 1 to 3 default to 50, so entry 3 starts as
                // {100, 50, 50, 50} until the slider writes its index 0.
                DataCenter.EyeRestOptionValues[i][0] = 100;
                for (int n = 1; n < 4; n++)
                {
                    DataCenter.EyeRestOptionValues[i][n] = 50;
                }
            }
        }
        public void ReLoad()
        {
        }

        #region 调光
        /// <summary>
        /// Applies a slider value to the displays. It overwrites only index 0 of option entry 3,
        /// keeps indices 1 to 3 as stored, and passes all four values of that entry to
        /// CalculateRamp along with slot 3 and the eye-care flag. For example, with the defaults
        /// and CurValue 40, the call receives 40, 50, 50, 50, 3. The table needs at least four
        /// allocated entries, or the indexing throws.
        /// </summary>
        public void FeedBack_CurValue(int CurValue)
        {

            DataCenter.EyeRestOptionValues[3][0] = CurValue;
            // Displays are enumerated lazily: if no desktop DC has been collected yet, they are
            // queried here before applying.
            if (C_Monitor.List_DesktopDC.Count == 0)
            {
                C_Monitor.QueryDisplays();
            }
            // If the query still finds no display, the value stays stored in the table, but no
            // ramp is calculated or applied.
            if (C_Monitor.List_DesktopDC.Count > 0)
            {
                DataCenter._ScenaMax.CalculateRamp(ref rampEyeCare, DataCenter.EyeRestOptionValues[3][0],DataCenter.EyeRestOptionValues[3][1], DataCenter.EyeRestOptionValues[3][2], DataCenter.EyeRestOptionValues[3][3], 3, eyeCare: true, apply: true);//最后参数 是否初始化
            }
        }
        #endregion
        #region 事件
        /// <summary>
        /// Applies the rounded slider value immediately and records it. Convert.ToInt32 rounds half
        /// to even, so 40.5 becomes 40 and 41.5 becomes 42.
        /// </summary>
        private void PART_IncreaseRepeatButton_Click(object sender, RoutedEventArgs e)
        {
            FeedBack_CurValue(Convert.ToInt32(_slider.Value));
            DataCenter.MainEntry.RecordEyeRestSliderValue();
        }
        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {

        }

        /// <summary>
        /// Each value change starts one thread-pool task. The task only queues work on the
        /// dispatcher, so the apply happens later on the UI thread, after this handler has
        /// finished.
        /// </summary>
        private async void _slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            await Task.Run(() => Change_SliderValue_Async());
        }

        /// <summary>
        /// Ending a thumb drag only records the value. Applying it is left to the value-change
        /// path, which fires as the thumb moves.
        /// </summary>
        private void _slider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            DataCenter.MainEntry.RecordEyeRestSliderValue();
        }

        /// <summary>
        /// Releasing the left button over a repeat button records the value without applying it
        /// again.
        /// </summary>
        private void RepeatButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DataCenter.MainEntry.RecordEyeRestSliderValue();
        }

        /// <summary>
        /// Runs on a worker thread but never reads the slider there. Reading _slider.Value and
        /// calling FeedBack_CurValue are wrapped in an action posted with BeginInvoke, because the
        /// slider belongs to the UI thread.
        /// </summary>
        private void Change_SliderValue_Async()
        {
            Action setAction = new Action(() =>
            {
                // The value is read when the dispatcher runs the action, not when the change was
                // raised. After fast moves, several queued actions can all apply the latest
                // position.
                FeedBack_CurValue(Convert.ToInt32(_slider.Value));
                DataCenter.MainEntry.RecordEyeRestSliderValue();
            });
            this.Dispatcher.BeginInvoke(setAction);
        }
        #endregion
    }
}
