using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Models;
using Xunit;

namespace ElleVo.Geodetics.Tests
{
    public class VincentyTests
    {
        // Flinders Peak to Buninyong on GRS 80, Vincenty's worked example as published by Geoscience Australia.
        [Fact]
        public void DirectGivesThePublishedDestination()
        {
            var start = new Geographic2D(-(37 + 57 / 60.0 + 3.72030 / 3600), 144 + 25 / 60.0 + 29.52440 / 3600);

            var end = Vincenty.Direct(start, Length.FromMetres(54972.271), new Angle(306 + 52 / 60.0 + 5.37 / 3600),
                298.257222101, Length.FromMetres(6378137.0));

            // 2e-8 degree is about 2 mm on the ground.
            Assert.Equal(-(37 + 39 / 60.0 + 10.15610 / 3600), end.Lat.DecimalDegrees, 2e-8);
            Assert.Equal(143 + 55 / 60.0 + 35.38390 / 3600, end.Lon.DecimalDegrees, 2e-8);
        }

        // Along the equator the geodesic is the equator itself, so 10 degrees of longitude is a times 10 degrees in radians.
        [Fact]
        public void InverseAlongTheEquatorIsTheEquatorialArc()
        {
            var rb = Vincenty.Inverse(new Geographic2D(0.0, 0.0), new Geographic2D(0.0, 10.0), 298.257223563, Length.FromMetres(6378137.0));

            Assert.Equal(6378137.0 * 10 * Math.PI / 180, rb.Range.Metres, 3);
        }
    }
}
