/*
 * Checks decimal-degree conversion both ways: ToSexagesimalDMS packs degrees, minutes and seconds
 * into one dotted number, and Latitude.FromDMS turns a southern latitude into a negative value.
 */
using ElleVo.Common.Units;
using Xunit;

namespace ElleVo.Common.Tests
{
    public class CoordinateTests
    {
        [Fact]
        public void DecimalDegreesConvertToSexagesimal()
        {
            // 12.5825 degrees = 12 deg 34 min 57 s.
            Assert.Equal("012.3457", 12.5825.ToSexagesimalDMS(3, 0));
            // With 3 the degrees print as 012; with 2 the negative value prints as -12, with the
            // sign kept in front.
            Assert.Equal("-12.3457", (-12.5825).ToSexagesimalDMS(2, 0));
        }

        [Fact]
        public void LatitudeFromDegreesMinutesSecondsKeepsItsHemisphere()
        {
            var south = Latitude.FromDMS(12, 34, 57, LatitudeHemisphere.South);
            Assert.Equal(-12.5825, south.DecimalDegrees, 9);
        }
    }
}
