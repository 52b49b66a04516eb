using System;
using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.ConnectionService.MagneticFieldConnection.Models;
using ElleVo.ConnectionService.TowedBody.Models;
using ElleVo.ConnectionService.TowedBody.NetworkServices;
using ElleVo.ConnectionService.UserObservationConnection.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Protobuf.State;
using Google.Protobuf;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace ElleVo.ConnectionService.Tests
{
    public class UserObservationTests
    {
        private static UserObservationConfig Config(Type observationType, double value) => new UserObservationConfig
        {
            Id = Guid.NewGuid(),
            Name = "Set depth",
            IsEnabled = true,
            ObservationType = observationType,
            Value = value,
            Unit = LengthUnit.Metre.GetUnit()
        };

        // The user source publishes the value set, in its unit, as an observation of the chosen
        // type at the time asked for; a new value is published from then on.
        [Fact]
        public void PublishesTheValueSetAsAnObservationOfItsType()
        {
            var config = Config(typeof(DistanceObservation), 12.5);
            var observation = UserObservation.Create(config);
            var received = new List<DistanceObservation>();
            ((DataSource<DistanceObservation>)observation.GetDataSource()).NewObservation += (s, e) => received.Add(e.Observation);

            observation.Publish(TimeSpan.FromSeconds(3));
            observation.UpdateConfig(new UserObservationConfig(config) { Value = 20.0 });
            observation.Publish(TimeSpan.FromSeconds(4));

            Assert.Equal(2, received.Count);
            Assert.Equal(12.5, received[0].Distance.Metres, 9);
            Assert.Equal(TimeSpan.FromSeconds(3), received[0].SystemTime);
            Assert.Equal(20.0, received[1].Distance.Metres, 9);
        }

        // The observation type is fixed once built: a config of another type is refused so that
        // the source rebuilds the observation instead.
        [Fact]
        public void AnotherObservationTypeIsRefused()
        {
            var config = Config(typeof(DistanceObservation), 1.0);
            var observation = UserObservation.Create(config);

            Assert.Throws<ArgumentException>(() => observation.UpdateConfig(new UserObservationConfig(config) { ObservationType = typeof(ElevationObservation) }));
        }
    }

    public class TowedBodyNetworkTests
    {
        // A towed body's state crosses the network as a TowedBodyState message: the reference,
        // the inputs and the target come back (lengths through float); the layback is not sent.
        [Fact]
        public void StateRoundTripsThroughTheWireMessage()
        {
            var state = new CalculationState
            {
                LastModified = new DateTimeOffset(2024, 5, 6, 7, 8, 9, TimeSpan.Zero),
                ReferenceGeographic2D = new Geographic2D(Latitude.FromDegrees(57.1), Longitude.FromDegrees(-2.05)),
                ReferenceElevation = Length.FromMetres(1.5),
                ReferenceHeading = Angle.FromDegrees(270.0),
                ZOffset = Length.FromMetres(2.0),
                Depth = Length.FromMetres(30.0),
                CableLength = Length.FromMetres(100.0),
                CatenaryFactor = Scale.FromUnity(0.9),
                Layback = Length.FromMetres(84.85),
                TargetGeographic2D = new Geographic2D(Latitude.FromDegrees(57.1), Longitude.FromDegrees(-2.051)),
                TargetElevation = Length.FromMetres(-30.0)
            };

            var bytes = state.ToDto().ToByteArray();
            var back = TowedBodyState.Parser.ParseFrom(bytes).FromDto();

            Assert.Equal(state.LastModified, back.LastModified);
            Assert.Equal(57.1, back.ReferenceGeographic2D.Lat.DecimalDegrees, 9);
            Assert.Equal(-2.051, back.TargetGeographic2D.Lon.DecimalDegrees, 9);
            Assert.Equal(270.0, back.ReferenceHeading.DecimalDegrees, 4);
            Assert.Equal(30.0, back.Depth.Metres, 4);
            Assert.Equal(100.0, back.CableLength.Metres, 4);
            Assert.Equal(0.9, back.CatenaryFactor.Unity, 6);
            Assert.Equal(-30.0, back.TargetElevation.Metres, 4);
            Assert.False(back.Layback.IsValid);
        }
    }

    public class MagneticFieldCalculationTests
    {
        // With no body data yet (no source has delivered), a sensor position cannot be worked
        // out and is Invalid rather than the origin.
        [Fact]
        public void SensorPositionIsInvalidBeforeTheBodySourceDelivers()
        {
            var calculation = new MagneticFieldCalculation(NullLogger.Instance);

            var position = calculation.CalculatePosition(TimeSpan.FromSeconds(10), new ElleVo.NavViewCore.Sensors.LeverArm(), TimeSpan.FromSeconds(1));

            Assert.False(position.IsValid);
        }
    }
}
