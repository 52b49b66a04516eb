/*
 * Checks the conversions used when archived data and recording settings cross the remote-control
 * gRPC interface. A stored velocity row becomes an observation, then a protobuf message inside a
 * session reply, which is encoded, parsed and converted back. The recording config goes to its
 * message and back without encoding. An observation message with no data set must be refused.
 */
using System;
using System.Linq;
using ElleVo.Common.Time;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Models;
using ElleVo.DataArchive.RemoteControl.Server;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Protobuf.Observations;
using ElleVo.RemoteControl.GrpcDataQuery;
using Google.Protobuf;
using Xunit;

namespace ElleVo.DataArchive.Tests
{
    public class ReplayTests
    {
        /// <summary>
        /// The timestamp has milliseconds, so the UtcTime check shows whether sub-second time
        /// survives every conversion.
        /// </summary>
        private static readonly DateTime Utc = new DateTime(2024, 5, 2, 8, 15, 30, 500, DateTimeKind.Utc);

        // As the server sends a stored row (ToObs().ToDto() into SessionDataReply) and the client
        // turns each received ObservationDto back into an observation.
        [Fact]
        public void StoredVelocityRowReachesTheClientAsTheSameObservation()
        {
            var row = new VelocityHorizontalObs(Utc, true, 1.25, -0.5, 0.02, 0.03);
            var reply = new SessionDataReply { Data = new SessionData { SessionId = 4 } };
            // The row passes through ToObs before ToDto, so both the row-to-observation and the
            // observation-to-message mappings are under test.
            reply.Data.Observations.Add(new ObservationDto { DataSourceId = 11, VelocityHorizontalObs = row.ToObs().ToDto() });

            var received = SessionDataReply.Parser.ParseFrom(reply.ToByteArray()).Data.Observations.Single();
            // FromDto returns a general observation; the cast expects it to give a velocity
            // observation when the message carries velocity data.
            var observation = (VelocityHorizontalObservation)Helpers.FromDto(received);

            Assert.Equal(11, received.DataSourceId);
            Assert.Equal(ElleVo.NavViewCore.Observations.ReferenceFrame.World, observation.ReferenceFrame);
            Assert.Equal(1.25, observation.VelocityX.MetresPerSecond, 9);
            Assert.Equal(-0.5, observation.VelocityY.MetresPerSecond, 9);
            Assert.Equal(0.03, observation.SigmaVelocityY.MetresPerSecond, 9);
            Assert.Equal(Utc, observation.UtcTime);
        }

        [Fact]
        public void RecordingConfigSurvivesTheRemoteCall()
        {
            var config = new DataArchiveConfig
            {
                LoggingName = "Survey",
                SessionName = "Line 7",
                MinSampleInterval = TimeSpan.FromMilliseconds(250),
                MaxDatabaseSize = 2048,
                DataSourceIds = { Guid.NewGuid(), Guid.NewGuid() }
            };

            // Only the message conversion runs here; the config is not encoded to bytes.
            var back = config.ToDto().FromDto();

            Assert.Equal(config.DataSourceIds, back.DataSourceIds);
            Assert.Equal(TimeSpan.FromMilliseconds(250), back.MinSampleInterval);
            Assert.Equal("Line 7", back.SessionName);
            Assert.Equal(2048, back.MaxDatabaseSize);
        }

        [Fact]
        public void ObservationDtoWithoutDataIsRefused()
        {
            // Setting only DataSourceId leaves the message with no observation data, which FromDto
            // must reject with ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => Helpers.FromDto(new ObservationDto { DataSourceId = 3 }));
        }
    }
}
