/*
 * Runs a slider that edits one column, OptionIndex, of the shared DataCenter.CurOptionValues table
 * and then recomputes the ramp. Button clicks, thumb drags and value changes each read the slider,
 * round it and call FeedBack_CurValue. That method stores the value in the row of
 * DataCenter.CurEyeRestType, or in every row when that type is 0. It then calls DisableDynamicHdr
 * and passes that row's four values to CalculateRamp on DataCenter._ScenaMax. SetFeedBackValue
 * moves the slider from code without this feedback unless asked, and ReLoad recomputes the ramp
 * for rows 0 to 3.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;


namespace UC_True_Color
{
    /// <summary>
    /// UC_Slider_Style.xaml 的互動邏輯
    /// </summary>
    public partial class UC_Slider_Style : UserControl
    {
        /// <summary>
        /// Set until the next ValueChanged has been skipped, so that the first change, and one that
        /// SetFeedBackValue makes, does not push a value to the device.
        /// </summary>
        private bool bFirst = true;

        public UC_Slider_Style()
        {
            this.InitializeComponent();
        }

        public void ReLoad()
        {
            // Rows 0 to 3 each pass their first four values to CalculateRamp with the last
            // argument false, whereas FeedBack_CurValue passes true and only for the current row.
            for (int i = 0; i < 4; i++)
            {
                DataCenter._ScenaMax.CalculateRamp(ref DataCenter._rampUser, DataCenter.CurOptionValues[i][0], DataCenter.CurOptionValues[i][1], DataCenter.CurOptionValues[i][2], DataCenter.CurOptionValues[i][3], i, false);
            }
        }

        void FeedBack_CurValue(int CurValue)
        {
            // Type 0 writes the value into every row. For example, type 2 with OptionIndex 1 and
            // value 40 sets only CurOptionValues[2][1] to 40, and the ramp below is then computed
            // from row 2.
            if (DataCenter.CurEyeRestType == 0)
            {
                for (int i = 0; i < DataCenter.CurOptionValues.Length; i++)
                {
                    DataCenter.CurOptionValues[i][OptionIndex] = CurValue;
                }
            }
            else
            {
                DataCenter.CurOptionValues[DataCenter.CurEyeRestType][OptionIndex] = CurValue;
            }



            Byte[] Data = new Byte[18];
            Data[0] = 98;
            Data[1] = (Byte)DataCenter.CurEyeRestType;
            for (int a = 0; a < 4; a++)
            {
                for (int b = 0; b < 4; b++)
                {
                    Data[2 + a * 4 + b] = (Byte)DataCenter.CurOptionValues[a][b];
                }
            }

            DataCenter._ScenaMax.DisableDynamicHdr();
            DataCenter._ScenaMax.CalculateRamp(ref DataCenter._rampUser,
                DataCenter.CurOptionValues[DataCenter.CurEyeRestType][0],
                DataCenter.CurOptionValues[DataCenter.CurEyeRestType][1],
                DataCenter.CurOptionValues[DataCenter.CurEyeRestType][2],
                DataCenter.CurOptionValues[DataCenter.CurEyeRestType][3], DataCenter.CurEyeRestType, true);
        }

        /// <summary>
        /// Column of CurOptionValues this slider edits; it defaults to 0, the first column, until
        /// the owner sets it.
        /// </summary>
        internal int OptionIndex;

        private void PART_IncreaseRepeatButton_Click(object sender, RoutedEventArgs e)
        {
            // Convert.ToInt32 rounds half to even, so a value of 2.5 becomes 2 and 3.5 becomes 4.
            FeedBack_CurValue(Convert.ToInt32(_slider.Value));
        }

        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            FeedBack_CurValue(Convert.ToInt32(_slider.Value));
        }

        /// <summary>
        /// The ValueChanged that setting the value raises is skipped, so only PreView decides
        /// whether the value reaches FeedBack_CurValue.
        /// </summary>
        public void SetFeedBackValue(bool PreView, int value)
        {
            bFirst = true;
            _slider.Value = value;
            // Cleared here as well, because setting an unchanged value raises no ValueChanged, and
            // the flag would otherwise swallow the next real user change.
            bFirst = false;
            if (PreView)
                FeedBack_CurValue(value);
        }

        private void _slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // bFirst starts true, so the first change after construction is skipped too.
            if (bFirst)
            {
                bFirst = false;
                return;
            }

            FeedBack_CurValue(Convert.ToInt32(_slider.Value));
        }
    }
}
