/*
 * Checks that combining east and north angular velocities converts north into east's unit first:
 * 4π/180 rad/s is 4 °/s, so √(3² + 4²) = 5 °/s, reported in degrees per second.
 */
using System;
using ElleVo.Common.Units;
using Xunit;

namespace ElleVo.Common.Tests
{
    public class AngularVelocityTests
    {
        [Fact]
        public void EastAndNorthInDifferentUnitsGiveTheHypotenuseInEastsUnit()
        {
            var east = new AngularVelocity(3, AngularVelocityUnit.DEG_PER_S);
            var north = new AngularVelocity(4 * Math.PI / 180, AngularVelocityUnit.RAD_PER_S);

            var total = new AngularVelocity(east, north);

            Assert.Equal(AngularVelocityUnit.DEG_PER_S, total.Units);
            Assert.Equal(5, total.Value, 9);
        }
    }
}
