/*
 * Tests the PSONALL decode strategy. A strategy is built with one report for vehicle "ROV1", and
 * handlers on that report's position and elevation child sources keep the last observation each
 * one publishes. Each test then decodes an ASCII message and checks what was published. A
 * configured vehicle's depth comes out as a negative elevation with no position, a message from
 * another vehicle is refused, and a message with too few fields throws.
 */
using System;
using System.Linq;
using System.Text;
using ElleVo.Common.Helpers;
using ElleVo.IO.IxmebexPSONALL.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.IxmebexPSONALL.Tests
{
    public class PsonAllDecodeStrategyTests
    {
        /// <summary>
        /// The returned delegates read locals that the event handlers capture, so after each Decode
        /// they give the latest published observation, or null if none was published.
        /// </summary>
        private static IxmebexPSONALLDecodeStrategy Strategy(out Func<Geographic2DObservation> position, out Func<ElevationObservation> elevation)
        {
            // No UTM zone: Geodesy.Instance (the geodetic database) is not set up in the tests, so
            // the position is not converted and only the depth is published.
            var strategy = new IxmebexPSONALLDecodeStrategy(new UniqueCategory("Test"), "PSONALL");
            // Reports.Single() below needs this to be the only report.
            strategy.AddReport(Guid.NewGuid(), "ROV1", "A");
            Geographic2DObservation p = null;
            ElevationObservation z = null;
            var report = strategy.Reports.Single().DataSource;
            report.Children.OfType<DataSource<Geographic2DObservation>>().First().NewObservation += (s, e) => p = e.Observation;
            report.Children.OfType<DataSource<ElevationObservation>>().First().NewObservation += (s, e) => z = e.Observation;
            position = () => p;
            elevation = () => z;
            return strategy;
        }

        /// <summary>
        /// The same message is passed both as ASCII bytes and as text.
        /// </summary>
        private static bool Decode(IxmebexPSONALLDecodeStrategy strategy, string message) =>
            strategy.Decode(TimeSpan.FromSeconds(1), Encoding.ASCII.GetBytes(message), message);

        [Fact]
        public void ReportOfConfiguredVehicleGivesElevation()
        {
            var strategy = Strategy(out var position, out var elevation);

            Assert.True(Decode(strategy, "$PSONALL,ROV1,A,120000.000,500000.0,0.0,1250.5*00"));

            // A depth of 1250.5 in the last field is published with its sign flipped, as an
            // elevation of -1250.5 m.
            Assert.Equal(-1250.5, elevation().Elevation.Metres, 9);
            Assert.Null(position());
        }

        [Fact]
        public void UnknownVehicleOrShortMessageIsNotDecoded()
        {
            var strategy = Strategy(out var position, out _);

            // ROV2 has no report, so Decode returns false instead of throwing.
            Assert.False(Decode(strategy, "$PSONALL,ROV2,A,120000.000,500000.0,0.0,10.0*00"));
            // A message cut off after the time field makes Decode throw ArgumentException rather
            // than return false.
            Assert.Throws<ArgumentException>(() => Decode(strategy, "$PSONALL,ROV1,A,120000.000*00"));
            Assert.Null(position());
        }
    }
}
