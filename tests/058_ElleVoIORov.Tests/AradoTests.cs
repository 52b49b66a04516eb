/*
 * Feeds comma-separated ASCII lines to AradoDecodeStrategy and checks what its data sources
 * publish after unit scaling. Also checks that decimals are read with a point under a comma
 * culture, that a short line throws while a blank field only skips its own reading, and that the
 * output message is zero-filled when nothing is bound.
 */
using System;
using System.Linq;
using System.Text;
using ElleVo.Common.Helpers;
using ElleVo.IO.Rov.Arado.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.Rov.Tests
{
    public class AradoTests
    {
        private static void Decode(AradoDecodeStrategy strategy, string line)
        {
            var bytes = Encoding.ASCII.GetBytes(line);
            // Each line is decoded as one whole buffer with a receive time of 10 s.
            strategy.Decode(TimeSpan.FromSeconds(10), bytes, 0, bytes.Length);
        }

        [Fact]
        public void StatusLineGivesScaledObservations()
        {
            // Defaults: tow tension in pounds, plow speed in ft/min, plow depth in feet.
            var strategy = new AradoDecodeStrategy(new UniqueCategory("Test"));
            var tension = new Observed<ForceObservation>(strategy.DataSource, "Tow-Tension");
            var travel = new Observed<DistanceObservation>(strategy.DataSource, "Travel");
            var depth = new Observed<ElevationObservation>(strategy.DataSource);
            var pitchRoll = new Observed<PitchRollObservation>(strategy.DataSource);
            var heading = new Observed<HeadingObservation>(strategy.DataSource);

            // With the default units, 1234 becomes 12.34 lbf of tension, travel is 100 plus 50 ft
            // at 0.3048 m per foot, 455 becomes a depth of 45.5 ft given as elevation −45.5 ×
            // 0.3048 m, and roll 1.5 comes before pitch −2.25 on the line.
            Decode(strategy, "1200,1234,800,2500,30,100,50,24,1.5,-2.25,40,455,123.4\r\n");

            Assert.Equal(12.34, tension.Last.Force.PoundsForce, 9);
            Assert.Equal(100 + 50 * 0.3048, travel.Last.Distance.Metres, 9);
            Assert.Equal(-45.5 * 0.3048, depth.Last.Elevation.Metres, 9);
            Assert.Equal(-2.25, pitchRoll.Last.Pitch.DecimalDegrees, 9);
            Assert.Equal(1.5, pitchRoll.Last.Roll.DecimalDegrees, 9);
            Assert.Equal(123.4, heading.Last.Heading.DecimalDegrees, 9);
        }

        [Fact]
        public void CommaCultureStillReadsPointDecimals()
        {
            var strategy = new AradoDecodeStrategy(new UniqueCategory("Test"));
            var pitchRoll = new Observed<PitchRollObservation>(strategy.DataSource);

            // Culture.Comma returns a value, so the decode is wrapped in a lambda that returns 0.
            Culture.Comma(() => { Decode(strategy, "1200,1234,800,2500,30,100,50,24,1.5,-2.25,40,455,123.4\r\n"); return 0; });

            Assert.Equal(-2.25, pitchRoll.Last.Pitch.DecimalDegrees, 9);
            Assert.Equal(1.5, pitchRoll.Last.Roll.DecimalDegrees, 9);
        }

        [Fact]
        public void ShortLineThrowsAndBlankFieldIsSkipped()
        {
            var strategy = new AradoDecodeStrategy(new UniqueCategory("Test"));
            var tension = new Observed<ForceObservation>(strategy.DataSource, "Tow-Tension");
            var heading = new Observed<HeadingObservation>(strategy.DataSource);

            // Twelve fields instead of thirteen throw an ArgumentException before anything is
            // published, so heading is still null.
            Assert.Throws<ArgumentException>(() => Decode(strategy, "1200,1234,800,2500,30,100,50,24,1.5,-2.25,40,455\r\n"));
            Assert.Null(heading.Last);

            // The empty tension field is skipped while the heading at the end of the same line is
            // still published.
            Decode(strategy, "1200,,800,2500,30,100,50,24,1.5,-2.25,40,455,90\r\n");
            Assert.Null(tension.Last);
            Assert.Equal(90, heading.Last.Heading.DecimalDegrees, 9);
        }

        [Fact]
        public void OutputLineWithNothingBoundHasZeroFields()
        {
            var strategy = new AradoDecodeStrategy(new UniqueCategory("Test"));

            // With no input bound, every field is written as zeros at a fixed width and decimal
            // count.
            var line = Encoding.ASCII.GetString(strategy.GetOutputMessages().Single());

            // Vessel lat, lon, speed, heading, water depth, plow lat, lon, depth, lever arm X Y Z,
            // tension, KP.
            Assert.Equal("0.000,0.000,0000,0000,000000,0.000,0.000,000000,00000,00000,00000,00000,0000000\r\n", line);
        }
    }
}
