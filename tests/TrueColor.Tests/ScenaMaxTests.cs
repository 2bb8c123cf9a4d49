/*
 * Checks the 256-entry gamma ramp from ScenaMax.CalculateRamp. Neutral settings of 5 give the
 * identity ramp, each setting moves it in its own way, and type 3 matches type 0 for the values
 * tried.
 */
using UC_True_Color;
using Xunit;

namespace TrueColor.Tests
{
    public class ScenaMaxTests
    {
        /// <summary>
        /// Every test goes through this helper, which also requires the three channels to come out
        /// equal.
        /// </summary>
        private static ushort[] Ramp(int gamma, int level, int brightness, int contrast, int type = 0)
        {
            Gdi32dll.RAMP ramp = new Gdi32dll.RAMP(0);
            new ScenaMax().CalculateRamp(ref ramp, gamma, level, brightness, contrast, type, false);
            Assert.Equal(ramp.Red, ramp.Green);
            Assert.Equal(ramp.Red, ramp.Blue);
            return ramp.Red;
        }

        [Fact]
        public void NeutralValuesGiveTheStraightRampAndEachValueMovesItItsOwnWay()
        {
            ushort[] straight = Ramp(5, 5, 5, 5);
            // Multiplying by 257 spreads 0..255 over the full 16-bit range: 255 * 257 = 65535.
            for (int i = 0; i < 256; i++)
                Assert.Equal(i * 257, straight[i]);

            ushort[] gamma = Ramp(8, 5, 5, 5);
            Assert.True(gamma[128] > straight[128]);
            Assert.Equal(0, gamma[0]);
            Assert.Equal(65535, gamma[255]);

            // Level 3 scales the ramp by 0.8 and keeps 0 at 0; brightness 7 below lifts it by 0.2
            // of full scale.
            ushort[] level = Ramp(5, 3, 5, 5);
            Assert.Equal(0, level[0]);
            Assert.Equal(straight[200] * 0.8, level[200], 0);

            ushort[] brightness = Ramp(5, 5, 7, 5);
            Assert.True(brightness[0] > 0);
            Assert.Equal(straight[100] + 0.2 * 65535, brightness[100], 0);

            ushort[] contrast = Ramp(5, 5, 5, 8);
            Assert.True(contrast[64] < straight[64]);
            Assert.True(contrast[192] > straight[192]);
            Assert.InRange(contrast[127], straight[127] - 300, straight[127] + 300);
        }

        [Fact]
        public void PresetFourOnTheUserRampMovesWithEachOfItsValuesAsPresetsOneToThreeDo()
        {
            int[][] values = { new[] { 5, 5, 5, 5 }, new[] { 8, 5, 5, 5 }, new[] { 5, 3, 5, 5 }, new[] { 5, 5, 7, 5 }, new[] { 5, 5, 5, 8 } };
            foreach (int[] v in values)
                Assert.Equal(Ramp(v[0], v[1], v[2], v[3]), Ramp(v[0], v[1], v[2], v[3], 3));
        }
    }
}
