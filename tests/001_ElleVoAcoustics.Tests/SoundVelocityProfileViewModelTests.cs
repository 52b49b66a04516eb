/*
 * Checks ray tracing in SoundVelocityProfileViewModel on a two-point profile whose velocity falls
 * with depth. Running PlotRayPathCommand fills RayPoints. The last point must reach RayEndDepth,
 * within 0.2 m past it, before RayRange, and the second point must sit at the depth the test
 * fixes.
 */
using System.Linq;
using ElleVo.Acoustics.Models;
using ElleVo.Acoustics.ViewModels;
using ElleVo.Common.Units;
using Xunit;

namespace ElleVo.Acoustics.Tests
{
    public class SoundVelocityProfileViewModelTests
    {
        [Fact]
        public void RayPathDescendsToTheEndDepth()
        {
            // Velocity falls with depth, so a ray started 1 degree below horizontal bends down.
            var profile = new SoundVelocityProfile();
            profile.Add(new SoundVelocity { Depth = Length.FromMetres(0), Velocity = Speed.FromMetersPerSecond(1500) });
            profile.Add(new SoundVelocity { Depth = Length.FromMetres(20), Velocity = Speed.FromMetersPerSecond(1480) });
            var vm = new SoundVelocityProfileViewModel(profile, null);

            vm.PlotRayPathCommand.Execute(null);

            var end = vm.RayPoints.Last();
            // Y is the depth of a point and X its horizontal range.
            Assert.InRange(end.Y, vm.RayEndDepth.Value, vm.RayEndDepth.Value + 0.2);
            Assert.True(end.X < vm.RayRange);
            Assert.Equal(1.7, vm.RayPoints[1].Y, 6);
        }
    }
}
