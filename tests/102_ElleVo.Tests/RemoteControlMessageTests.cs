/*
 * Takes the UsblCal models through ToDto, a real protobuf encode and parse, and FromDto, checking
 * which values survive: the control config, its vessel data source, the beacon reference, a USBL
 * fix joined with its edit record, and an edit change. The last test checks that bad wire values
 * throw.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataModels;
using ElleVo.PositionAverage.Models;
using ElleVo.RemoteControl.GrpcUsbl;
using ElleVo.UsblCal.Models;
using ElleVo.UsblCal.RemoteControl;
using Xunit;

namespace ElleVo.UsblCal.Tests
{
    /// <summary>
    /// The remote control's messages: the models go to the wire and back through Extensions.
    /// </summary>
    public class RemoteControlMessageTests
    {
        /// <summary>
        /// Encodes the message to bytes and parses a new one from them, so only what the encoding
        /// carries comes back.
        /// </summary>
        private static T Wire<T>(T message) where T : Google.Protobuf.IMessage<T>, new()
        {
            var parser = new Google.Protobuf.MessageParser<T>(() => new T());
            return parser.ParseFrom(Google.Protobuf.MessageExtensions.ToByteArray(message));
        }

        [Fact]
        public void LoggingStateThatProvidersSetIsTheOneThatMarksLoggingActive()
        {
            // The providers set Logging (the remote one from this reply); IsLoggingActive tests Running.
            var back = Wire(new CalStatusReply { LoggingState = LoggingStates.Logging });

            // Assert.Equal compares enum values, so the value sent as Logging must come back equal
            // to Running.
            Assert.Equal(LoggingStates.Running, back.LoggingState);
            // In the proto definition, number 2 of the logging_state enum is named Logging.
            Assert.Equal("Logging", CalStatusReply.Descriptor.FindFieldByName("logging_state").EnumType.FindValueByNumber(2).Name);
        }

        [Fact]
        public void ControlConfigAndBeaconSurviveTheWire()
        {
            var calcId = Guid.NewGuid();
            // Every field is set to a value other than its default, so a field that is dropped
            // would fail its check.
            var config = new UsblCalControlConfig
            {
                CollectAtCardinals = false,
                OverTopOption = UsblCalDataCollectionOption.FourHeadings,
                CardinalOption = UsblCalDataCollectionOption.PrimaryOnly,
                AutoStopCount = 42,
                CenterPoint = new Geographic2D(Latitude.FromDegrees(57.5), Longitude.FromDegrees(-2.25)),
                PrimaryHeading = Angle.FromDegrees(135),
                Radius = Length.FromMetres(250),
                VesselCalcId = calcId
            };
            // The data source is attached after the initializer; its lever arm Z of -3 is checked
            // once it has been to the wire and back.
            config.HeadingVesselDataSource = new VesselDataSourceReference(Guid.NewGuid())
            {
                Name = "Gyro", HeadingCMinusO = Angle.FromDegrees(0.5), RawDataId = Guid.NewGuid(),
                LeverArm = new Engineering3D(1.0, 2.0, -3.0)
            };

            // Model to DTO, over the wire, and back to a model.
            var back = Wire(config.ToDto()).FromDto();

            Assert.False(back.CollectAtCardinals);
            Assert.Equal(UsblCalDataCollectionOption.FourHeadings, back.OverTopOption);
            Assert.Equal(UsblCalDataCollectionOption.PrimaryOnly, back.CardinalOption);
            Assert.Equal(42, back.AutoStopCount);
            // Latitude and longitude are compared in decimal degrees to nine places.
            Assert.Equal(57.5, back.CenterPoint.Lat.DecimalDegrees, 9);
            Assert.Equal(-2.25, back.CenterPoint.Lon.DecimalDegrees, 9);
            Assert.Equal(135, back.PrimaryHeading.DecimalDegrees, 9);
            Assert.Equal(250, back.Radius.Metres, 9);
            Assert.Equal(calcId, back.VesselCalcId);
            Assert.Equal("Gyro", back.HeadingVesselDataSource.Name);
            Assert.Equal(0.5, back.HeadingVesselDataSource.HeadingCMinusO.DecimalDegrees, 9);
            Assert.Equal(-3.0, back.HeadingVesselDataSource.LeverArm.Z.Metres, 9);

            // The three sigmas differ, so a swapped field would show.
            var beacon = new BeaconReferenceConfig
            {
                Id = 7, Name = "B1", Address = "1205", IsBeaconDepthFixed = true,
                StartingBeaconGeo2D = new Geographic2D(Latitude.FromDegrees(57.4), Longitude.FromDegrees(-2.3)),
                StartingBeaconElevation = Length.FromMetres(-120),
                StartingBeaconSigmaEast = Length.FromMetres(50),
                StartingBeaconSigmaNorth = Length.FromMetres(40),
                StartingBeaconSigmaElevation = Length.FromMetres(5)
            };
            var beaconBack = Wire(beacon.ToDto()).FromDto();
            Assert.Equal("1205", beaconBack.Address);
            Assert.True(beaconBack.IsBeaconDepthFixed);
            Assert.Equal(-120, beaconBack.StartingBeaconElevation.Metres, 9);
            Assert.Equal(40, beaconBack.StartingBeaconSigmaNorth.Metres, 9);
        }

        [Fact]
        public void EditedFixTravelsWithTheEditsValues()
        {
            var time = new DateTime(2024, 3, 1, 12, 0, 0, DateTimeKind.Utc);
            // The fix has all three sigmas at 0.5; the edit rejects it and sets only SigmaX to
            // 2.0.
            var obs = new UsblObs { Id = 11, Code = "1205", UtcTime = time, X = 10, Y = -20, Z = 100, SigmaX = 0.5, SigmaY = 0.5, SigmaZ = 0.5 };
            var ex = new UsblObsEx { UsblObsId = 11, Rejected = true, SigmaX = 2.0, LastModified = time.AddMinutes(5) };

            var dto = Wire(new UsblObsWithEx(obs, ex).ToDto());

            // The edit's Rejected flag becomes IsUsed = false.
            Assert.False(dto.IsUsed);
            Assert.Equal(2.0, dto.SigmaX);
            // SigmaY, which the edit leaves unset, comes from the fix.
            Assert.Equal(0.5, dto.SigmaY);
            // ModifiedTime carries the edit's LastModified and is read back through the protobuf
            // timestamp's ToDateTime.
            Assert.Equal(time.AddMinutes(5), dto.ModifiedTime.ToDateTime());

            // Back to a model, the fix keeps its id, its X of 10 m and its not-used state.
            var model = dto.FromDto();
            Assert.Equal(11, model.UsblObsId);
            Assert.Equal(10, model.XValue.Metres, 9);
            Assert.False(model.IsUsed);

            // A change travels back as the archive's edit record: not used is rejected.
            var change = new UsblExChanges { UsblObsId = 11, IsUsed = false, SigmaX = 1.5 }.FromDto();
            Assert.True(change.Rejected);
            Assert.Equal(1.5, change.SigmaX);
        }

        [Fact]
        public void BadValuesOnTheWireThrow()
        {
            // A default config gives a valid DTO; only its calculation id is then replaced with
            // text that is not a GUID.
            var dto = new UsblCalControlConfig().ToDto();
            dto.VesselCalculationId = "not a guid";
            Assert.Throws<FormatException>(() => dto.FromDto());

            var obs = new UsblObs { Code = "1", UsblReference = 99, UtcTime = DateTime.UtcNow };
            // A UsblReference of 99 makes ExFromDb throw ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => obs.ExFromDb());

            // A TimeStampLimitsDto cast from 9 is refused with ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => ((TimeStampLimitsDto)9).FromDto());
        }
    }
}
