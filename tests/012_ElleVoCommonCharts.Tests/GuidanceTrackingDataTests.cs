/*
 * Checks how GuidanceTrackingData turns signed bearings and azimuths into plotting values in the 0
 * to 360 range, and that its reverse bearing points the opposite way.
 */
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Units;
using Xunit;

namespace ElleVo.Common.Charts.Tests
{
    public class GuidanceTrackingDataTests
    {
        /// <summary>
        /// The 270 case shows that the result is wrapped: 270 + 180 = 450, and 450 - 360 = 90.
        /// </summary>
        [Theory]
        [InlineData(270, 90)]
        [InlineData(90, 270)]
        [InlineData(0, 180)]
        [InlineData(-90, 90)]
        public void ReverseBearingIsTheOppositeDirectionInZeroTo360(double bearing, double expected)
        {
            var data = new GuidanceTrackingData { Bearing = Angle.FromDegrees(bearing) };

            // A precision of 9 compares to nine decimal places, which leaves room for
            // floating-point rounding in the angle arithmetic.
            Assert.Equal(expected, data.ReverseBearingValue, 9);
        }

        [Fact]
        public void NegativeBearingIsPlottedAsItsPositiveEquivalent()
        {
            // -90 degrees and 270 degrees are the same direction (west).
            var data = new GuidanceTrackingData { Bearing = Angle.FromDegrees(-90), Azimuth = Angle.FromDegrees(-45) };

            Assert.Equal(270, data.BearingValue, 9);
            // An azimuth of -45 wraps to 360 - 45 = 315.
            Assert.Equal(315, data.AzimuthValue, 9);
        }
    }
}
