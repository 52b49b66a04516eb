/*
 * Each test builds AisDataSentence objects from AIVDM lines and feeds them one at a time to a
 * fresh MessageAccumulator. The test collects the dynamic and static messages that the accumulator
 * raises as events, then checks the decoded fields. Some tests also check the display values
 * derived through AisDynamicData. Multi-part tests rely on the accumulator holding earlier parts
 * until the last part arrives. Lost-part tests rely on an orphaned or repeated part being dropped
 * or replaced without producing a broken message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ElleVo.Ais.Models;
using ElleVo.Common.Ais;
using ElleVo.Common.Events;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using Xunit;

namespace ElleVo.Ais.Tests
{
    /// <summary>
    /// AIVDM sentences written for these tests (payloads encoded by the ITU-R M.1371 field layouts)
    /// go the way the NMEA input hands them on: checksum checked, "*hh" cut off, split at commas,
    /// wrapped in an AisDataSentence and added to the accumulator that the publisher feeds.
    /// </summary>
    public class AisDecodeTests
    {
        // Type 1: MMSI 235012345, under way using engine, ROT raw 20, SOG 12.3 kn, accurate,
        // lon -1.5°, lat 51.25°, COG 270.5°, heading 271°, second 30.
        private const string Type1 = "!AIVDM,1,1,,A,13P80v@51swq8S0MDm<:THNtP000,0*44";

        private static AisDataSentence ToSentence(string line)
        {
            // The text up to the '*' is split at every comma, so the empty sequence field of a
            // single-part line stays as an empty string and keeps the later fields in place. A
            // line without '*' gives IndexOf -1, and Substring then throws, so every input must
            // carry a checksum.
            var args = line.Substring(0, line.IndexOf('*')).Split(',');
            // The raw bytes are the full line, checksum included, while args hold only the fields
            // before it.
            return new AisDataSentence(TimeSpan.Zero, args, Encoding.ASCII.GetBytes(line));
        }

        private static (List<AisMessageDynamic> dynamics, List<AisMessageStatic> statics) Accumulate(params string[] lines)
        {
            var dynamics = new List<AisMessageDynamic>();
            var statics = new List<AisMessageStatic>();
            // A new accumulator for each call keeps a part held over from one test out of the
            // next.
            var accumulator = new MessageAccumulator();
            // The handlers are attached before any line is fed, and the lists are read only after
            // the loop. The asserts therefore rely on the events being raised by the time Add
            // returns.
            accumulator.NewDynamicMessage += (s, e) => dynamics.Add(e.Value);
            accumulator.NewStaticMessage += (s, e) => statics.Add(e.Value);
            foreach (var line in lines)
            {
                accumulator.Add(ToSentence(line));
            }
            return (dynamics, statics);
        }

        [Fact]
        public void PositionReportClassAIsDecodedToTargetData()
        {
            var (dynamics, statics) = Accumulate(Type1);

            Assert.Empty(statics);
            // Assert.Single fails on zero or several messages and returns the one message for the
            // field checks.
            var message = Assert.Single(dynamics);
            Assert.Equal(235012345u, message.Mmsi);
            Assert.Equal(AisNavigationStatus.UnderwayUsingEngine, message.NavigationStatus);
            Assert.Equal(51.25, message.Latitude, 9);
            Assert.Equal(-1.5, message.Longitude, 9);
            Assert.True(message.Accuracy);

            var data = new AisDynamicData(message);
            Assert.Equal(235012345u, data.MMSI);
            Assert.Equal(12.3, data.Speed.Knots, 9);
            Assert.Equal(270.5, data.Course.DecimalDegrees, 9);
            Assert.Equal(271, data.Heading.DecimalDegrees, 9);
            // The heading is valid here, so HeadingOrCourse gives 271 and not the course of 270.5.
            Assert.Equal(271, data.HeadingOrCourse.DecimalDegrees, 9);
            // (20 / 4.733)^2 degrees per minute
            Assert.Equal(17.8566 / 60, data.RateOfTurn.DegreesPerSecond, 4);
            // The WGS84 position carries the same latitude and longitude as the raw message.
            Assert.Equal(51.25, data.Wgs84.Lat.DecimalDegrees, 9);
            Assert.Equal(-1.5, data.Wgs84.Lon.DecimalDegrees, 9);
        }

        [Fact]
        public void BadChecksumIsRejectedBeforeDecoding()
        {
            Assert.True(NmeaSentence.IsChecksumValid(Type1));
            // Only the two checksum digits differ, so the payload still decodes but the line must
            // be refused.
            Assert.False(NmeaSentence.IsChecksumValid(Type1.Replace("*44", "*45")));
            // One payload character changed, checksum kept.
            Assert.False(NmeaSentence.IsChecksumValid(Type1.Replace("13P80v@5", "13P80v@6")));
        }

        [Fact]
        public void NotAvailableValuesBecomeInvalid()
        {
            // Type 3: ROT -128, SOG 1023, lon 181°, lat 91°, COG 3600, heading 511, status 15.
            var (dynamics, _) = Accumulate("!AIVDM,1,1,,A,33P80vOP?w<tSF0l4Q@>4?wp0000,0*49");

            var message = Assert.Single(dynamics);
            // Status 15 falls outside the named states and maps to NotDefined.
            Assert.Equal(AisNavigationStatus.NotDefined, message.NavigationStatus);
            Assert.True(double.IsNaN(message.Rot));
            // SOG is sent in tenths of a knot, so 1023 would read as 102.3 kn if it were not
            // treated as not available.
            Assert.True(double.IsNaN(message.Sog));
            // COG 3600 tenths would be 360.0°, which is outside 0 to 359.9, so it becomes NaN.
            Assert.True(double.IsNaN(message.Cog));
            Assert.True(double.IsNaN(message.Hdg));
            var data = new AisDynamicData(message);
            Assert.False(data.Heading.IsValid);
            // Both heading and course are NaN, so there is nothing for HeadingOrCourse to fall
            // back on.
            Assert.False(data.HeadingOrCourse.IsValid);
        }

        [Fact]
        public void UnsupportedMessageTypeRaisesNothing()
        {
            // Type 4, base station report.
            var (dynamics, statics) = Accumulate("!AIVDM,1,1,,A,402<HH@000000000000000000000,0*5C");

            // Type 4 is neither a dynamic nor a static report here, so neither event fires.
            Assert.Empty(dynamics);
            Assert.Empty(statics);
        }

        [Fact]
        public void TwoPartStaticAndVoyageDataIsJoinedAndDecoded()
        {
            // Type 5 in two parts (sequence 3); the destination lies in the second part.
            var (dynamics, statics) = Accumulate(
                "!AIVDM,2,1,3,A,53P80vH2;=`0l48?780pu9@R1=@5800000000016BhN<=5W9NE,0*1F",
                "!AIVDM,2,2,3,A,@@QDQ1ACP000000000000,2*30");

            // A completed type 5 raises only the static event, and it raises it once, after the
            // second part.
            Assert.Empty(dynamics);
            var message = Assert.Single(statics);
            Assert.Equal(235012345u, message.Mmsi);
            Assert.Equal(9123456u, message.ImoNumber);
            Assert.Equal("MABC12", message.CallSign);
            Assert.Equal("NORTH STAR", message.VesselName);
            Assert.Equal(ShipType.Cargo, message.ShipType);
            Assert.Equal(150u, message.DimensionToBowInt);
            Assert.Equal(30u, message.DimensionToSternInt);
            Assert.Equal(12u, message.DimensionToPortInt);
            Assert.Equal(13u, message.DimensionToStbdInt);
            // The length is bow plus stern, 150 + 30 = 180 m. The beam would be port plus
            // starboard, 12 + 13 = 25 m.
            Assert.Equal(180, (message.DimensionToBow + message.DimensionToStern).Metres, 9);
            Assert.Equal(Epfd.Gps, message.FixType);
            // The ETA arrives as separate month, day, hour and minute fields, with no year.
            Assert.Equal(6u, message.EtaMonth);
            Assert.Equal(14u, message.EtaDay);
            Assert.Equal(9u, message.EtaHour);
            Assert.Equal(30u, message.EtaMinute);
            Assert.Equal(8.5, message.Draught, 9);
            Assert.Equal("ABERDEEN", message.Destination);
            Assert.False(message.Dte);
        }

        [Fact]
        public void LostPartDoesNotJoinTheNextMessage()
        {
            const string part1 = "!AIVDM,2,1,3,A,53P80vH2;=`0l48?780pu9@R1=@5800000000016BhN<=5W9NE,0*1F";
            const string part2 = "!AIVDM,2,2,3,A,@@QDQ1ACP000000000000,2*30";

            // The second part is lost, then the message is sent again in full.
            var (_, statics) = Accumulate(part1, part1, part2);
            // The repeated first part takes the place of the unfinished one, so only the full
            // resend produces a message.
            Assert.Equal("ABERDEEN", Assert.Single(statics).Destination);

            // The first part is lost, then the message is sent again in full.
            (_, statics) = Accumulate(part2, part1, part2);
            // A second part with no first part before it is dropped. The message completes from
            // the pair that follows.
            Assert.Equal("ABERDEEN", Assert.Single(statics).Destination);
        }

        [Fact]
        public void ClassBPositionReportIsDecoded()
        {
            // Type 18: MMSI 338123456, SOG 5.7 kn, lon -73.05°, lat 40.07°, COG 180°, no heading.
            var (dynamics, _) = Accumulate("!AIVDM,1,1,,A,B52MJh00>NdIb85fnQ1hSwWTT000,0*7D");

            var message = Assert.Single(dynamics);
            Assert.Equal(338123456u, message.Mmsi);
            Assert.Equal(5.7, message.Sog, 9);
            Assert.Equal(-73.05, message.Longitude, 9);
            Assert.Equal(40.07, message.Latitude, 9);
            Assert.Equal(180, message.Cog, 9);
            // Class B carries no usable heading in this report, so Hdg is NaN.
            Assert.True(double.IsNaN(message.Hdg));
            // Type 18 has no navigation status field, so the status reads as NotDefined.
            Assert.Equal(AisNavigationStatus.NotDefined, message.NavigationStatus);
            // Without a heading the target is drawn along its course.
            Assert.Equal(180, new AisDynamicData(message).HeadingOrCourse.DecimalDegrees, 9);
        }

        [Fact]
        public void ClassBStaticReportPartsCarryTheirOwnFields()
        {
            var (_, statics) = Accumulate(
                "!AIVDM,1,1,,A,H52MJh1<D60@tL00000000000000,0*31",
                "!AIVDM,1,1,,A,H52MJh4UCBD8=@iG45ijkl104120,0*4A");

            // Part A and part B each raise their own static message; they are not merged into one.
            Assert.Equal(2, statics.Count);
            // Part A: name only.
            Assert.Equal("SEA DOG", statics[0].VesselName);
            // Part A has no call sign, and the call sign reads as an empty string, not null.
            Assert.Equal(string.Empty, statics[0].CallSign);
            // Part B: type, call sign and dimensions.
            Assert.Equal(338123456u, statics[1].Mmsi);
            Assert.Equal(ShipType.PleasureCraft, statics[1].ShipType);
            Assert.Equal("WDE1234", statics[1].CallSign);
            // Length is 8 + 4 = 12 m and beam is 1 + 2 = 3 m.
            Assert.Equal(8u, statics[1].DimensionToBowInt);
            Assert.Equal(4u, statics[1].DimensionToSternInt);
            Assert.Equal(1u, statics[1].DimensionToPortInt);
            Assert.Equal(2u, statics[1].DimensionToStbdInt);
        }
    }
}
