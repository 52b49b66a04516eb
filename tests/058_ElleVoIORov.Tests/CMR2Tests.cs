/*
 * Feeds $ROV lines to CMR2DecodeStrategy and checks the vehicle and cable tracker observations it
 * publishes. Also checks that decimals are read and written with a point under a comma culture,
 * and that a line one value short throws without publishing.
 */
using System;
using System.Linq;
using System.Text;
using ElleVo.Common.Helpers;
using ElleVo.IO.Rov.CMR2.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.Rov.Tests
{
    public class CMR2Tests
    {
        private static void Decode(CMR2DecodeStrategy strategy, string line)
        {
            var bytes = Encoding.ASCII.GetBytes(line);
            // Each line is decoded as one whole buffer with a receive time of 10 s.
            strategy.Decode(TimeSpan.FromSeconds(10), bytes, 0, bytes.Length);
        }

        [Fact]
        public void RovLineGivesVehicleAndCableTrackerObservations()
        {
            var strategy = new CMR2DecodeStrategy(new UniqueCategory("Test"));
            var pitchRoll = new Observed<PitchRollObservation>(strategy.DataSource);
            var heading = new Observed<HeadingObservation>(strategy.DataSource);
            var depth = new Observed<ElevationObservation>(strategy.DataSource);
            var horizOffset = new Observed<DistanceObservation>(strategy.DataSource, "Horiz Offset");
            var signal2 = new Observed<DoubleObservation>(strategy.DataSource, "Signal 2");

            // After the header come roll 1.5, pitch −2.0 and heading 270.5; the sixth value, 0.2,
            // is Horiz Offset, the eleventh, 20, is Signal 2, and the fifteenth, 55.5, is
            // published as elevation −55.5 m.
            Decode(strategy, "$ROV,1.5,-2.0,270.5,0.8,1.1,0.2,-0.1,2.5,0.9,10,20,30,40,0,55.5*4A\r\n");

            Assert.Equal(1.5, pitchRoll.Last.Roll.DecimalDegrees, 9);
            Assert.Equal(-2.0, pitchRoll.Last.Pitch.DecimalDegrees, 9);
            Assert.Equal(270.5, heading.Last.Heading.DecimalDegrees, 9);
            Assert.Equal(0.2, horizOffset.Last.Distance.Metres, 9);
            Assert.Equal(20, signal2.Last.Value, 9);
            Assert.Equal(-55.5, depth.Last.Elevation.Metres, 9);
        }

        [Fact]
        public void CommaCultureReadsAndSendsPointDecimals()
        {
            var strategy = new CMR2DecodeStrategy(new UniqueCategory("Test"));
            var heading = new Observed<HeadingObservation>(strategy.DataSource);

            // Both the decode and the output message run under Culture.Comma, so any culture-bound
            // number format would show up as a comma decimal.
            Culture.Comma(() => { Decode(strategy, "$ROV,1.5,-2.0,270.5,0.8,1.1,0.2,-0.1,2.5,0.9,10,20,30,40,0,55.5*4A\r\n"); return 0; });
            var line = Culture.Comma(() => Encoding.ASCII.GetString(strategy.GetOutputMessages().Single()));

            Assert.Equal(270.5, heading.Last.Heading.DecimalDegrees, 9);
            // Header, USBL X Y Z, DCC, ship lat and lon, heading, pitch, roll, ROV lat and lon, KP.
            Assert.Equal(13, line.Split(',').Length);
            // The message built under the current culture must match the one built under the comma
            // culture character for character.
            Assert.Equal(Encoding.ASCII.GetString(strategy.GetOutputMessages().Single()), line);
        }

        [Fact]
        public void ShortLineThrows()
        {
            var strategy = new CMR2DecodeStrategy(new UniqueCategory("Test"));
            var heading = new Observed<HeadingObservation>(strategy.DataSource);

            // Dropping the last value, 55.5, leaves 14 values and throws an ArgumentException;
            // heading is not published even though it is on the line.
            Assert.Throws<ArgumentException>(() => Decode(strategy, "$ROV,1.5,-2.0,270.5,0.8,1.1,0.2,-0.1,2.5,0.9,10,20,30,40,0\r\n"));
            Assert.Null(heading.Last);
        }
    }
}
