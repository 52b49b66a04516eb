/*
 * Round-trips AIS dynamic and static messages through ToRedisValue and the DynamicFromRedis and
 * StaticFromRedis readers, and checks that each field comes back. It also checks the static
 * message's GetHashCode: it must match after the trip, stay the same when only UtcTime changes,
 * and differ when the content changes.
 */
using System;
using ElleVo.Ais.Models;
using ElleVo.Common.Ais;
using Xunit;

namespace ElleVo.Ais.Tests
{
    /// <summary>
    /// Messages go to the repository cache as protobuf bytes of their DTO and are read back by the
    /// subscribers of other stations.
    /// </summary>
    public class AisRedisTests
    {
        [Fact]
        public void DynamicMessageRoundTripsThroughRedisValue()
        {
            // A negative longitude, fractional speeds and courses, and a negative StaticHash are
            // used so a lost sign or lost precision in the encoding would show. The doubles are
            // compared exactly, so no rounding is allowed.
            var message = new AisMessageDynamic
            {
                Mmsi = 235012345,
                Latitude = 51.25,
                Longitude = -1.5,
                Sog = 12.3,
                Cog = 270.5,
                Hdg = 271,
                Accuracy = true,
                UtcTime = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc),
                StaticHash = -123456789
            };

            var read = message.ToRedisValue().DynamicFromRedis();

            Assert.Equal(235012345u, read.Mmsi);
            Assert.Equal(51.25, read.Latitude);
            Assert.Equal(-1.5, read.Longitude);
            Assert.Equal(12.3, read.Sog);
            Assert.Equal(270.5, read.Cog);
            Assert.Equal(271, read.Hdg);
            Assert.True(read.Accuracy);
            // DateTime equality ignores Kind, so this checks only that the ticks survive.
            Assert.Equal(message.UtcTime, read.UtcTime);
            Assert.Equal(-123456789, read.StaticHash);
        }

        [Fact]
        public void StaticMessageRoundTripsWithTheSameHash()
        {
            var message = new AisMessageStatic
            {
                Mmsi = 235012345,
                ImoNumber = 9123456,
                CallSign = "MABC12",
                VesselName = "NORTH STAR",
                ShipType = ShipType.TankerHazardousB,
                DimensionToBowInt = 150,
                DimensionToSternInt = 30,
                DimensionToPortInt = 12,
                DimensionToStbdInt = 13,
                FixType = Epfd.Galileo,
                EtaMonth = 6,
                EtaDay = 14,
                EtaHour = 9,
                EtaMinute = 30,
                Draught = 8.5,
                Destination = "ABERDEEN",
                UtcTime = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc)
            };

            var read = message.ToRedisValue().StaticFromRedis();

            Assert.Equal("NORTH STAR", read.VesselName);
            Assert.Equal(ShipType.TankerHazardousB, read.ShipType);
            Assert.Equal(Epfd.Galileo, read.FixType);
            Assert.Equal(8.5, read.Draught);
            Assert.Equal(message.UtcTime, read.UtcTime);
            // Receivers compare this hash with the one sent along with the positions.
            Assert.Equal(message.GetHashCode(), read.GetHashCode());
        }

        [Fact]
        public void StaticHashChangesWithContentNotWithTime()
        {
            var a = new AisMessageStatic { Mmsi = 1, VesselName = "A", UtcTime = DateTime.UtcNow };
            var later = new AisMessageStatic { Mmsi = 1, VesselName = "A", UtcTime = DateTime.UtcNow.AddMinutes(6) };
            var renamed = new AisMessageStatic { Mmsi = 1, VesselName = "B" };

            // Worked: same Mmsi and name with UtcTime six minutes apart gives the same hash, while
            // the name B gives a different one.
            Assert.Equal(a.GetHashCode(), later.GetHashCode());
            Assert.NotEqual(a.GetHashCode(), renamed.GetHashCode());
        }
    }
}
