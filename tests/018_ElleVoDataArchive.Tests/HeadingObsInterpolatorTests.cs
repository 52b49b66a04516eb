/*
 * Checks that heading interpolation takes the short way across north: halfway in time between 350
 * and 10 degrees gives 0, not the plain average of 180.
 */
using System;
using System.Threading.Tasks;
using ElleVo.DataArchive.DataModels;
using Xunit;

namespace ElleVo.DataArchive.Tests
{
    public class HeadingObsInterpolatorTests
    {
        [Fact]
        public async Task HeadingBlendsAcrossNorth()
        {
            var start = new DateTime(2024, 7, 3, 6, 0, 0, DateTimeKind.Utc);
            var observations = new[] { new HeadingObs(start, 350, null), new HeadingObs(start.AddSeconds(2), 10, null) };

            var result = await new HeadingObsInterpolator().Interpolator.Interpolate(observations, start.AddSeconds(1));

            Assert.Equal(0, result.Heading, 6);
        }
    }
}
