/*
 * Checks that a calculation state carrying environmental speeds survives the round trip to its
 * protobuf message and back. The state is converted, encoded to bytes, parsed again and converted
 * back, and only the reference heading is compared afterwards.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.ConnectionService.Environmental.Models;
using ElleVo.ConnectionService.Environmental.NetworkServices;
using ElleVo.NavViewCore.Protobuf.State;
using Google.Protobuf;
using Xunit;

namespace ElleVo.ConnectionService.Tests
{
    public class EnvironmentalCalculationStateExtensionsTests
    {
        // The reference heading sent with a true wind state comes back as the same angle.
        [Fact]
        public void ReferenceHeadingRoundTripsThroughTheWireMessage()
        {
            var state = new CalculationState
            {
                LastModified = new DateTimeOffset(2024, 5, 6, 7, 8, 9, TimeSpan.Zero),
                ReferenceGeographic2D = new Geographic2D(Latitude.FromDegrees(57.1), Longitude.FromDegrees(-2.05)),
                ReferenceHeading = Angle.FromDegrees(90.0)
            }.WithEnvironmental(Speed.FromMetersPerSecond(3), Speed.FromMetersPerSecond(4));

            // ToDto, ToByteArray, the generated parser and FromDto run in sequence, so both
            // conversion directions and the binary encoding are all exercised.
            var back = EnvironmentalState.Parser.ParseFrom(state.ToDto().ToByteArray()).FromDto();

            Assert.Equal(90.0, back.ReferenceHeading.DecimalDegrees, 6);
        }
    }
}
