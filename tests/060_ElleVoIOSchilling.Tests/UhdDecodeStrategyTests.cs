/*
 * Decodes UHDAT lines with a Schilling UHD strategy and checks the heading, pitch/roll, elevation
 * and altitude it publishes through its four data sources. Handlers capture the last observation
 * into locals before Decode runs. The tests cover the default depth unit, a comma-decimal thread
 * culture, a depth unit set through FromXElement, and a line too short to parse.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.Schilling.Tests
{
    public class UhdDecodeStrategyTests
    {
        [Fact]
        public void UhdatLine_GivesHeadingPitchRollElevationAndAltitude()
        {
            var strategy = new UhdDecodeStrategy(new UniqueCategory("Test"));
            HeadingObservation heading = null;
            PitchRollObservation pitchRoll = null;
            ElevationObservation elevation = null;
            DistanceObservation altitude = null;
            strategy.HeadingDataSource.NewObservation += (s, e) => heading = e.Observation;
            strategy.PitchRollDataSource.NewObservation += (s, e) => pitchRoll = e.Observation;
            strategy.ElevationDataSource.NewObservation += (s, e) => elevation = e.Observation;
            strategy.AltitudeDataSource.NewObservation += (s, e) => altitude = e.Observation;

            // Field order is heading, depth, altitude, pitch, roll, then two trailing items;
            // leading zeros such as "0099.2" still parse, and Decode returns true when it accepts
            // the line.
            Assert.True(strategy.Decode(TimeSpan.FromSeconds(5), Encoding.ASCII.GetBytes("$UHDAT,010.1,0099.2,0026.0,-5.5,2.25,1,COMMENTS\r\n")));

            Assert.Equal(10.1, heading.Heading.DecimalDegrees, 9);
            Assert.Equal(-5.5, pitchRoll.Pitch.DecimalDegrees, 9);
            Assert.Equal(2.25, pitchRoll.Roll.DecimalDegrees, 9);
            // The depth of 99.2 is published as elevation -99.2 m.
            Assert.Equal(-99.2, elevation.Elevation.Metres, 9);
            Assert.Equal(26.0, altitude.Distance.Metres, 9);
        }

        [Fact]
        public void CommaCulture_StillReadsPointDecimals()
        {
            var strategy = new UhdDecodeStrategy(new UniqueCategory("Test"));
            PitchRollObservation pitchRoll = null;
            ElevationObservation elevation = null;
            strategy.PitchRollDataSource.NewObservation += (s, e) => pitchRoll = e.Observation;
            strategy.ElevationDataSource.NewObservation += (s, e) => elevation = e.Observation;

            // The culture is swapped only for the Decode call and restored in finally, so a
            // failing decode cannot leave de-DE on the thread for later tests.
            var old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try { strategy.Decode(TimeSpan.Zero, Encoding.ASCII.GetBytes("$UHDAT,010.1,0099.2,0026.0,-5.5,2.25,1,X\r\n")); }
            finally { Thread.CurrentThread.CurrentCulture = old; }

            // Under de-DE, "-5.5" would not read as minus five and a half unless the decoder
            // parses with a fixed culture, so these values prove it does.
            Assert.Equal(-5.5, pitchRoll.Pitch.DecimalDegrees, 9);
            Assert.Equal(-99.2, elevation.Elevation.Metres, 9);
        }

        [Fact]
        public void DepthInTheConfiguredUnit_AndShortLineThrows()
        {
            var strategy = new UhdDecodeStrategy(new UniqueCategory("Test"));
            // FromXElement reads the DepthUnit child, so the depth field is taken in feet from
            // here on.
            strategy.FromXElement(new XElement("Decode", new XElement("DepthUnit", LengthUnit.Foot)));
            ElevationObservation elevation = null;
            strategy.ElevationDataSource.NewObservation += (s, e) => elevation = e.Observation;

            // With the unit set to feet, a depth of 10 becomes 10 × 0.3048 = 3.048 m, published as
            // elevation -3.048.
            strategy.Decode(TimeSpan.Zero, Encoding.ASCII.GetBytes("$UHDAT,000.0,0010.0,0000.0,0,0,1,X\r\n"));

            Assert.Equal(-3.048, elevation.Elevation.Metres, 9);
            // A line holding only heading and depth surfaces as ArgumentOutOfRangeException, not
            // as a false return.
            Assert.Throws<ArgumentOutOfRangeException>(() => strategy.Decode(TimeSpan.Zero, Encoding.ASCII.GetBytes("$UHDAT,000.0,0010.0\r\n")));
        }
    }
}
