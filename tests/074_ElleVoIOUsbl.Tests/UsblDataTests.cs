/*
 * Checks that a UsblData in the geographic-degrees coordinate system exposes no valid X or Y
 * length, even though its raw X and Y values are set.
 */
using ElleVo.IO.Usbl.Models;
using Xunit;

namespace ElleVo.IO.Usbl.Tests
{
    public class UsblDataTests
    {
        [Fact]
        public void GeographicDegreesGiveNoLengths()
        {
            var data = new UsblData
            {
                UsblCoordinateSystem = UsblData.UsblCoordinateSystems.GeographicDegrees,
                UsblDataX = -57.51,
                UsblDataY = -3.255
            };

            Assert.False(data.X.IsValid);
            Assert.False(data.Y.IsValid);
        }
    }
}
