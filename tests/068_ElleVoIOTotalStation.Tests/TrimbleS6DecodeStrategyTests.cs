/*
 * Tests the TrimbleS6 decode strategy. Feed sends the lines one at a time, each split with the
 * strategy's own SplitChars, and keeps the last measurement and lever arm published by the two
 * child sources. A group starts with the status line "0" and continues with numbered fields. The
 * tests check that a full group publishes both observations, that an unreadable distance publishes
 * neither, and that dot decimals parse the same under a comma culture.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.TotalStation.Tests
{
    public class TrimbleS6DecodeStrategyTests
    {
        /// <summary>
        /// A fresh strategy is built on each call, so no group state carries over between tests. An
        /// observation that was never published stays null.
        /// </summary>
        private static (TotalStationObservation, LeverArmObservation) Feed(params string[] lines)
        {
            var strategy = new TrimbleS6DecodeStrategy(new UniqueCategory("Test"));
            TotalStationObservation measurement = null;
            LeverArmObservation leverArm = null;
            strategy.DataSource.Children.OfType<DataSource<TotalStationObservation>>().Single().NewObservation += (s, e) => measurement = e.Observation;
            strategy.DataSource.Children.OfType<DataSource<LeverArmObservation>>().Single().NewObservation += (s, e) => leverArm = e.Observation;
            foreach (var line in lines)
            {
                // Each line is passed both as split fields and as raw ASCII bytes.
                strategy.Decode(TimeSpan.FromSeconds(1), line.Split(strategy.SplitChars), Encoding.ASCII.GetBytes(line));
            }
            return (measurement, leverArm);
        }

        [Fact]
        public void MessageGroupGivesMeasurementAndLeverArm()
        {
            // Status, prism code, horizontal angle 90°, vertical (zenith) angle 60°, slope distance 10 m.
            var (measurement, leverArm) = Feed("0", "4=P1", "7=90", "8=60", "9=10");

            Assert.Equal("P1", measurement.Code);
            Assert.Equal(90.0, measurement.HorizontalAngle.DecimalDegrees, 9);
            Assert.Equal(10.0, measurement.SlopeDistance.Metres, 9);
            // Horizontal distance 10 sin 60° along the 90° bearing, height 10 cos 60°.
            Assert.Equal(10 * Math.Sin(Math.PI / 3), leverArm.X.Metres, 9);
            Assert.Equal(0.0, leverArm.Y.Metres, 9);
            Assert.Equal(5.0, leverArm.Z.Metres, 9);
        }

        [Fact]
        public void GroupWithUnreadableDistanceIsNotPublished()
        {
            // The distance field holds the letter O, not a zero, so it is not a number.
            var (measurement, leverArm) = Feed("0", "7=90", "8=60", "9=1O.0");

            Assert.Null(measurement);
            Assert.Null(leverArm);
        }

        [Fact]
        public void DotDecimalsReadTheSameUnderCommaCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so culture-sensitive parsing would
            // misread "90.5". The finally block restores the culture so that later tests are not
            // affected.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var (measurement, _) = Feed("0", "4=P1", "7=90.5", "8=60", "9=10.25");

                Assert.Equal(90.5, measurement.HorizontalAngle.DecimalDegrees, 9);
                Assert.Equal(10.25, measurement.SlopeDistance.Metres, 9);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
