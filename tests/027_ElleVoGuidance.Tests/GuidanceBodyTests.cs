using ElleVo.Common.Units;
using ElleVo.Guidance.Models;
using Xunit;

namespace ElleVo.Guidance.Tests;

public class GuidanceBodyTests
{
    // Speed over ground is the horizontal length of the velocity: east 3 m/s and north 4 m/s
    // give sqrt(9 + 16) = 5 m/s; the vertical velocity does not count.
    [Fact]
    public void SpeedOverGroundIsTheHorizontalVelocityLength()
    {
        var body = new GuidanceBody("Vessel")
        {
            VelocityEast = new Speed(3.0, SpeedUnit.MPS),
            VelocityNorth = new Speed(-4.0, SpeedUnit.MPS),
            VelocityUp = new Speed(12.0, SpeedUnit.MPS)
        };

        Assert.Equal(5.0, body.SOG.MetresPerSecond, 9);
    }
}
