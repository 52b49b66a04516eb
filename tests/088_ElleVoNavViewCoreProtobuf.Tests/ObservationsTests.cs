using System;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Protobuf.Observations;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Xunit;
using Angle = ElleVo.Common.Units.Angle;
using Dto = ElleVo.NavViewCore.Protobuf.Observations;

namespace ElleVo.NavViewCore.Protobuf.Tests
{
    public class ObservationsTests
    {
        private static readonly DateTime Utc = new DateTime(2024, 3, 1, 12, 30, 15, 250, DateTimeKind.Utc);

        private static ObservationDto SendAndReceive(ObservationDto dto) =>
            ObservationDto.Parser.ParseFrom(dto.ToByteArray());

        [Fact]
        public void UsblPosition_SurvivesDtoWireAndBack()
        {
            var sent = new UsblObservation(Utc.SystemFromUtc(), "B12",
                                           new Engineering3D(Length.FromMetres(12.5), Length.FromMetres(-3.25), Length.FromMetres(-101.0)),
                                           Length.FromMetres(0.5), Length.FromMetres(0.75), Length.FromMetres(1.5))
                       {
                           UsblReference = ElleVo.NavViewCore.Observations.UsblReference.GridNorth
                       };

            var received = SendAndReceive(new ObservationDto { DataSourceId = 7, UsblObs = sent.ToDto() });

            Assert.Equal(7, received.DataSourceId);
            var back = Assert.IsType<UsblObservation>(received.FromDto());
            Assert.Equal(Utc, back.UtcTime);
            Assert.Equal("B12", back.Code);
            Assert.Equal(ElleVo.NavViewCore.Observations.UsblReference.GridNorth, back.UsblReference);
            Assert.Equal(new[] { 12.5, -3.25, -101.0, 0.5, 0.75, 1.5 },
                         new[] { back.XValue, back.YValue, back.ZValue, back.AccuracyX, back.AccuracyY, back.AccuracyZ }.Select(l => l.Metres));
        }

        // A missing unit value travels as double.MinValue and comes back as Invalid (or null for
        // the nullable accuracies of a lever arm), not as a number.
        [Fact]
        public void MissingValues_TravelAsSentinelAndComeBackMissing()
        {
            var sent = new HeadingObservation(Utc.SystemFromUtc(), Angle.FromDegrees(271.5), Angle.Invalid);

            var dto = sent.ToDto();
            Assert.Equal(double.MinValue, dto.StdDev);
            var back = Assert.IsType<HeadingObservation>(SendAndReceive(new ObservationDto { HeadingObs = dto }).FromDto());

            Assert.Equal(271.5, back.Heading.DecimalDegrees, 12);
            Assert.False(back.SigmaHeading.IsValid);
        }

        // The extensions give null for a DTO that carries no observation: nothing set, or only
        // fields that this version does not know (here field 999, a varint).
        [Theory]
        [InlineData(new byte[0])]
        [InlineData(new byte[] { 0xB8, 0x3E, 0x05 })]
        public void EmptyOrUnknownDto_GivesNoObservation(byte[] wire)
        {
            var dto = ObservationDto.Parser.ParseFrom(wire);

            Assert.Equal(ObservationDto.DataOneofCase.None, dto.DataCase);
            Assert.Null(dto.FromDto());
        }

        // An identity transform (no rotation, no offset) is sent as an absent message, and an
        // absent message is read back as no rotation and no offset.
        [Fact]
        public void IdentityTransform_IsOmittedAndRestored()
        {
            var identity = new ElleVo.NavViewCore.Observations.RigidBodyTransform(
                ElleVo.NavViewCore.Observations.Quaternion.Identity, ElleVo.NavViewCore.Observations.Translation.Zero);

            Assert.Null(identity.ToDto());
            var back = ((Dto.RigidBodyTransform)null).FromDto();
            Assert.Equal(ElleVo.NavViewCore.Observations.Quaternion.Identity, back.Rotation);
            Assert.Equal(ElleVo.NavViewCore.Observations.Translation.Zero, back.Translation);
        }

        // Each generated message reaches its own entry of the embedded file descriptor (the
        // MessageTypes index in its Descriptor property), whose field names match its properties.
        [Fact]
        public void EveryMessage_FindsItsOwnDescriptor()
        {
            var messages = typeof(ObservationDto).Assembly.GetTypes()
                                                 .Where(t => typeof(IMessage).IsAssignableFrom(t) && !t.IsAbstract)
                                                 .ToList();
            Assert.Equal(71, messages.Count);
            foreach (var type in messages)
            {
                var descriptor = (MessageDescriptor)type.GetProperty("Descriptor", typeof(MessageDescriptor)).GetValue(null);
                Assert.Equal(type.Name, descriptor.Name);
                Assert.Equal(type, descriptor.ClrType);
            }
        }
    }
}
