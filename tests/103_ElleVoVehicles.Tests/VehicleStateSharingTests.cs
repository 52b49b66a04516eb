using System;
using System.Collections.Generic;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.Vehicles.NetworkServices;
using Google.Protobuf;
using Xunit;

namespace ElleVo.Vehicles.Tests
{
    // A vehicle's state is published to the other stations as a protobuf message and read back
    // into the remote vehicle. (OffsetLocation and Vehicle name WPF colours and don't load under
    // Mono; a position needs Geodesy.Instance's working CRS, which the tests don't set up.)
    public class VehicleStateSharingTests
    {
        private static (BodyStateObs, Dictionary<string, string>) RoundTrip(BodyStateObs state, Dictionary<string, string> data)
        {
            var bytes = state.ToDto(data).ToByteArray();
            return ElleVo.NavViewCore.Grpc.BodyStateObs.Parser.ParseFrom(bytes).FromDto();
        }

        [Fact]
        public void PublishedStateArrivesWithAttitudeDepthAndData()
        {
            var t = TimeSpan.FromSeconds(100);
            var state = new BodyStateObs()
                .WithHeadingObservation(new HeadingObservation(t, Angle.FromDegrees(271.5)))
                .WithPitchRollObservation(new PitchRollObservation(t, Angle.FromDegrees(1.5), Angle.FromDegrees(-2.0)))
                .WithElevationObservation(new ElevationObservation(t, Length.FromMetres(-120.25)));

            var (received, data) = RoundTrip(state, new Dictionary<string, string> { { "Draught", "6.2" } });

            Assert.Equal(271.5, received.Heading.DecimalDegrees, 4);
            Assert.Equal(1.5, received.Pitch.DecimalDegrees, 4);
            Assert.Equal(-2.0, received.Roll.DecimalDegrees, 4);
            Assert.Equal(-120.25, received.Elevation.Metres, 4);
            Assert.Equal("6.2", data["Draught"]);
        }

        // A vehicle with no position source publishes no position: the remote side has none either.
        [Fact]
        public void StateWithoutPositionArrivesWithoutPosition()
        {
            var state = new BodyStateObs().WithHeadingObservation(new HeadingObservation(TimeSpan.FromSeconds(5), Angle.FromDegrees(10)));

            var (received, _) = RoundTrip(state, null);

            Assert.False(received.Geographic2D.IsValid);
            Assert.Equal(10.0, received.Heading.DecimalDegrees, 4);
        }
    }
}
