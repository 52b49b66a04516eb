using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.Vehicles.Models;
using Xunit;

namespace ElleVo.Vehicles.Tests
{
    public class OffsetLocationTests
    {
        private static OffsetLocation CreateOffset(double x, double y)
        {
            var offset = new OffsetLocation(Guid.NewGuid());
            var dto = offset.GetConfiguration();
            dto.Offset = new Engineering3D(x, y, 0.0);
            offset.SetConfiguration(dto);
            return offset;
        }

        private static BodyStateObs State(bool withHeading)
        {
            var t = TimeSpan.FromSeconds(100);
            var state = new BodyStateObs()
                .WithGeographic2DObservation(new Geographic2DObservation(t, Angle.FromDegrees(0.0), Angle.FromDegrees(3.0)))
                .WithPitchRollObservation(new PitchRollObservation(t, Angle.FromDegrees(0), Angle.FromDegrees(0)));
            return withHeading ? state.WithHeadingObservation(new HeadingObservation(t, Angle.FromDegrees(90))) : state;
        }

        // A point 100 m forward of the reference, with the vehicle heading east, lies 100 m east
        // of the reference position: on the equator about 0.000898 degrees of longitude.
        [Fact]
        public void OffsetPointFollowsPositionAndHeading()
        {
            var offset = CreateOffset(0.0, 100.0);

            offset.UpdateBodyState(State(withHeading: true));

            Assert.Equal(0.0, offset.Geographic2D.Lat.Degrees, 6);
            Assert.Equal(3.0 + 100.0 / 111319.49, offset.Geographic2D.Lon.Degrees, 5);
        }

        // Without a heading the offset point can't be placed; without a position nothing is taken.
        [Fact]
        public void OffsetPointNeedsHeadingAndPosition()
        {
            var offset = CreateOffset(0.0, 100.0);
            offset.UpdateBodyState(State(withHeading: false));
            Assert.False(offset.Geographic2D.IsValid);

            offset.UpdateBodyState(new BodyStateObs());
            Assert.False(offset.Geographic2D.IsValid);
        }
    }
}
