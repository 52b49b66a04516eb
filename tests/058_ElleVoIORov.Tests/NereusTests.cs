/*
 * Feeds ASCII status lines to a Nereus decode strategy and checks what its child data sources
 * publish. Each Observed helper must be built before Decode so its handler is attached when
 * observations go out. A full line of ten comma-separated fields is decoded, and a nine-field line
 * must throw without publishing anything.
 */
using System;
using System.Text;
using ElleVo.Common.Helpers;
using ElleVo.IO.Rov.Nereus.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.Rov.Tests
{
    public class NereusTests
    {
        /// <summary>
        /// Decode is handed the whole buffer, offset 0 to its length, with a fixed 10 s time.
        /// </summary>
        private static void Decode(NereusDecodeStrategy strategy, string line)
        {
            var bytes = Encoding.ASCII.GetBytes(line);
            strategy.Decode(TimeSpan.FromSeconds(10), bytes, 0, bytes.Length);
        }

        [Fact]
        public void StatusLineGivesObservationsInConfiguredUnits()
        {
            // Defaults: tension in kilograms-force, speed in m/s, lengths in metres.
            var strategy = new NereusDecodeStrategy(new UniqueCategory("Test"));
            var tension = new Observed<ForceObservation>(strategy.DataSource);
            // The name is needed because Observed uses Single, which throws if more than one
            // DistanceObservation source matches.
            var totalTravel = new Observed<DistanceObservation>(strategy.DataSource, "Total-Travel");
            var pitchRoll = new Observed<PitchRollObservation>(strategy.DataSource);
            var subDepth = new Observed<ElevationObservation>(strategy.DataSource);
            var heading = new Observed<HeadingObservation>(strategy.DataSource);

            Decode(strategy, "12.5,300,0.8,10,1500,1.2,0.5,-1.5,45,90.5\r\n");

            Assert.Equal(300, tension.Last.Force.KilogramsForce, 9);
            Assert.Equal(1500, totalTravel.Last.Distance.Metres, 9);
            Assert.Equal(0.5, pitchRoll.Last.Roll.DecimalDegrees, 9);
            Assert.Equal(-1.5, pitchRoll.Last.Pitch.DecimalDegrees, 9);
            // The sub depth of 45 in the line comes back as an elevation of -45 m, so depth is
            // negated.
            Assert.Equal(-45, subDepth.Last.Elevation.Metres, 9);
            Assert.Equal(90.5, heading.Last.Heading.DecimalDegrees, 9);
        }

        [Fact]
        public void ShortLineThrows()
        {
            var strategy = new NereusDecodeStrategy(new UniqueCategory("Test"));
            var heading = new Observed<HeadingObservation>(strategy.DataSource);

            // Nine fields instead of ten; the throw must come before any observation is published,
            // so heading stays null.
            Assert.Throws<ArgumentException>(() => Decode(strategy, "12.5,300,0.8,10,1500,1.2,0.5,-1.5,45\r\n"));
            Assert.Null(heading.Last);
        }
    }
}
