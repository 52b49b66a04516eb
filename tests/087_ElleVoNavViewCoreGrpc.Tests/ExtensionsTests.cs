using System;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Xunit;

namespace ElleVo.NavViewCore.Grpc.Tests
{
    public class ExtensionsTests
    {
        private static readonly DateTime Utc = new DateTime(2024, 3, 1, 12, 30, 15, 250, DateTimeKind.Utc);
        private static readonly Guid Source = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");

        private static ObservationData SendAndReceive(ObservationData data) =>
            ObservationData.Parser.ParseFrom(data.ToByteArray());

        [Fact]
        public void UsblPosition_SurvivesMessageWireAndBack()
        {
            var sent = new UsblObservation(Utc.SystemFromUtc(), "B12",
                                           new Engineering3D(Length.FromMetres(12.5), Length.FromMetres(-3.25), Length.FromMetres(-101.0)),
                                           Length.FromMetres(0.5), Length.FromMetres(0.75), Length.FromMetres(1.5))
                       {
                           UsblReference = UsblReference.TrueNorth
                       };

            // Wrapped as ToObservationData wraps it; that method itself does not run under Mono
            // (see InvalidReading_IsNotSent).
            var data = new ObservationData { Timestamp = sent.UtcTime.ToTimestamp(), DataSource = Source.ToString(), UsblObs = sent.ToDto() };

            var back = Assert.IsType<UsblObservation>(SendAndReceive(data).ToObservation());

            Assert.Equal(Utc, back.UtcTime);
            Assert.Equal("B12", back.Code);
            Assert.Equal(UsblReference.TrueNorth, back.UsblReference);
            Assert.Equal(new[] { 12.5, -3.25, -101.0, 0.5, 0.75, 1.5 },
                         new[] { back.XValue, back.YValue, back.ZValue, back.AccuracyX, back.AccuracyY, back.AccuracyZ }.Select(l => l.Metres));
        }

        // A reading that fails its validity check is not sent.
        [PresentationCoreFact]
        public void InvalidReading_IsNotSent()
        {
            Assert.Null(new HeadingObservation(Utc.SystemFromUtc(), Angle.Invalid).ToObservationData(Source));
        }

        // A message without an observation, or with only fields this version does not know (here
        // field 999, a varint), gives no observation.
        [Theory]
        [InlineData(new byte[0])]
        [InlineData(new byte[] { 0xB8, 0x3E, 0x05 })]
        public void EmptyOrUnknownMessage_GivesNoObservation(byte[] wire)
        {
            var data = ObservationData.Parser.ParseFrom(wire);

            Assert.Equal(ObservationData.ObservationOneofCase.None, data.ObservationCase);
            Assert.Null(data.ToObservation());
        }

        // The frame mappers refuse a value outside the three known frames rather than guessing.
        [Fact]
        public void UnknownReferenceFrame_IsRefused()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => ((ReferenceFrame)7).ToReferenceFrame());
            Assert.Equal(ElleVo.NavViewCore.Observations.ReferenceFrame.Instrument, ReferenceFrame.Instrument.ToReferenceFrame());
        }

        // A DateTime value of Unspecified kind (as parsed telegram times are) is sent as UTC
        // instead of throwing.
        [Fact]
        public void UnspecifiedDateTimeValue_IsSentAsUtc()
        {
            var value = new DateTime(2024, 3, 1, 12, 0, 0, DateTimeKind.Unspecified);

            var dto = new DateTimeObservation(Utc.SystemFromUtc(), value).ToDto();

            Assert.Equal(value.ToUniversalTime(), dto.Value.ToDateTime());
        }
    }
}
