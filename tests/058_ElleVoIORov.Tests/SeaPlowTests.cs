/*
 * Feeds an ASCII WRPLW line to a SeaPlow decode strategy and checks the observations its named
 * child sources publish. Observers are attached before Decode so they catch the output. A full
 * line must fill force, pitch/roll, elevation, steer angle and comment; a line cut after the roll
 * field must throw with nothing published.
 */
using System;
using System.Text;
using ElleVo.Common.Helpers;
using ElleVo.IO.Rov.SeaPlow.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.Rov.Tests
{
    public class SeaPlowTests
    {
        /// <summary>
        /// The whole byte array is passed from offset 0 with a fixed 10 s time, as a receiver would
        /// hand over one line.
        /// </summary>
        private static void Decode(SeaPlowDecodeStrategy strategy, string line)
        {
            var bytes = Encoding.ASCII.GetBytes(line);
            strategy.Decode(TimeSpan.FromSeconds(10), bytes, 0, bytes.Length);
        }

        [Fact]
        public void PlowLineGivesObservations()
        {
            // Defaults: forces in kilonewtons, lengths in metres.
            var strategy = new SeaPlowDecodeStrategy(new UniqueCategory("Test"));
            // Named lookups pick one source where several share an observation type, since
            // Observed uses Single.
            var portPull = new Observed<ForceObservation>(strategy.DataSource, "PortPull");
            var pitchRoll = new Observed<PitchRollObservation>(strategy.DataSource);
            var subDepth = new Observed<ElevationObservation>(strategy.DataSource);
            var steer = new Observed<AngleObservation>(strategy.DataSource, "PlowSteerAngle");
            var comment = new Observed<StringObservation>(strategy.DataSource, "PlowComment");

            // Field order in this line is pull forces first, pitch 2.5 before roll -1.0, depth
            // 75.2, and the steer angle -4.0 and comment text just before the '*'.
            Decode(strategy, "$WRPLW,12.5,13,40,0.6,1.4,2.5,-1.0,75.2,0.1,0.2,0.3,0.4,181.5,1.1,0.35,1520,55,1600,1.2,OK,3.5,-4.0,TRENCHING*3F\r\n");

            Assert.Equal(12.5, portPull.Last.Force.KiloNewtons, 9);
            Assert.Equal(2.5, pitchRoll.Last.Pitch.DecimalDegrees, 9);
            Assert.Equal(-1.0, pitchRoll.Last.Roll.DecimalDegrees, 9);
            // Depth 75.2 comes back as elevation -75.2 m.
            Assert.Equal(-75.2, subDepth.Last.Elevation.Metres, 9);
            Assert.Equal(-4.0, steer.Last.Angle.DecimalDegrees, 9);
            // The comment text is taken up to the '*', with the checksum not part of it.
            Assert.Equal("TRENCHING", comment.Last.Value);
        }

        [Fact]
        public void ShortLineThrows()
        {
            var strategy = new SeaPlowDecodeStrategy(new UniqueCategory("Test"));
            var pitchRoll = new Observed<PitchRollObservation>(strategy.DataSource);

            // Only seven numbers follow the header; ArgumentException is expected and the
            // pitch/roll observer must see nothing.
            Assert.Throws<ArgumentException>(() => Decode(strategy, "$WRPLW,12.5,13,40,0.6,1.4,2.5,-1.0\r\n"));
            Assert.Null(pitchRoll.Last);
        }
    }
}
