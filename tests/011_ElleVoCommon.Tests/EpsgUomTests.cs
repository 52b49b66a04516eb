/*
 * Checks scale factors between length-rate units read by EPSG code. Converting per second to per
 * year multiplies by 31556925.445, the year length in seconds that the code uses. Codes 1034 and
 * 1027 relate to metres per year by factors 100 and 1000.
 */
using ElleVo.Common.Units;
using Xunit;

namespace ElleVo.Common.Tests
{
    public class EpsgUomTests
    {
        [Fact]
        public void PerYearVelocitiesUseOneYearAndTheirLengthUnit()
        {
            var metresPerSecond = EpsgUom.LengthUom(1026);
            var metresPerYear = EpsgUom.LengthUom(1042);

            Assert.Equal(31556925.445, metresPerSecond.ToScaleFactor(metresPerYear), 3);
            Assert.Equal(100, metresPerYear.ToScaleFactor(EpsgUom.LengthUom(1034)), 9);
            Assert.Equal(1000, metresPerYear.ToScaleFactor(EpsgUom.LengthUom(1027)), 9);
        }
    }
}
