/*
 * Checks the Belravex CDE and LCE decode strategies, which take a whole ASCII line and publish
 * counts, speeds and tensions through named data sources. CDE keeps the previous line, so its
 * calculated speed needs two lines, and it applies the configured offset and scale to the
 * corrected count. The tests also check field count and flag errors, that LCE has its own name and
 * id, and that dot decimals are read under a comma culture.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.IO.Belravex.Cde.Models;
using ElleVo.IO.Belravex.Lce.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.Belravex.Tests
{
    public class BelravexStrategyTests
    {
        private static DataSource<T> Source<T>(DataSource root, string name) where T : Observation
        {
            // Matches on the end of the full name, so "Cable Engine 1/Count" picks that source and
            // not "Count (Corrected)". First throws when no source matches.
            return root.All.OfType<DataSource<T>>().First(d => d.FullName.EndsWith(name));
        }

        private static void Decode(DecodeStrategy strategy, string line, TimeSpan time)
        {
            // The whole line, CR LF included, is passed as one buffer from offset 0.
            var bytes = Encoding.ASCII.GetBytes(line);
            strategy.Decode(time, bytes, 0, bytes.Length);
        }

        [Fact]
        public void Cde_GivesCountsTensionsCorrectedCountAndSpeed()
        {
            var strategy = new CdeDecodeStrategy(new UniqueCategory("Test"));
            strategy.UpdateConfig(new CdeConfig { Cable1CMinusO = Length.FromMetres(2), Cable1Scalar = 1.01 });
            DistanceObservation corrected = null;
            SpeedObservation speed = null;
            ForceObservation tension = null;
            Source<DistanceObservation>(strategy.DataSource, "Cable Engine 1/Count (Corrected)").NewObservation += (s, e) => corrected = e.Observation;
            Source<SpeedObservation>(strategy.DataSource, "Cable Engine 1/Speed (Calculated)").NewObservation += (s, e) => speed = e.Observation;
            Source<ForceObservation>(strategy.DataSource, "Cable Engine 1/Tension").NewObservation += (s, e) => tension = e.Observation;

            // Time count in 10 ms, counts in cm, tensions in 100 N, then the engine flags.
            Decode(strategy, "$CDE,100,10000,35,A,500,12,M*00\r\n", TimeSpan.FromSeconds(1));
            // After one line there is no earlier sample, so no speed is published yet.
            Assert.Null(speed);
            // A time count of 125 after 100 is 25 x 10 ms, which is 0.25 s. The count 10050 cm is
            // 100.5 m, 0.5 m past the first line. The tension 36 x 100 N is 3.6 kN.
            Decode(strategy, "$CDE,125,10050,36,A,500,12,M*00\r\n", TimeSpan.FromSeconds(2));

            // (100.5 m + 2 m) x 1.01; 0.5 m over 0.25 s; 3600 N.
            Assert.Equal(103.525, corrected.Distance.Metres, 9);
            Assert.Equal(2, speed.Speed.MetersPerSecond, 9);
            Assert.Equal(3.6, tension.Force.KiloNewtons, 9);
        }

        [Fact]
        public void Cde_ShortLineOrUnknownEngineFlagThrows()
        {
            var strategy = new CdeDecodeStrategy(new UniqueCategory("Test"));

            // A line with only four fields after $CDE is too short and throws DataException.
            // Engine flag X is not a known flag and throws ArgumentException.
            Assert.Throws<DataException>(() => Decode(strategy, "$CDE,100,10000,35,A\r\n", TimeSpan.Zero));
            Assert.Throws<ArgumentException>(() => Decode(strategy, "$CDE,100,10000,35,X,500,12,M*00\r\n", TimeSpan.Zero));
        }

        [Fact]
        public void Lce_SourceHasItsOwnNameAndIdBesideTheCdeSource()
        {
            var device = new UniqueCategory("Belravex");
            var cde = new CdeDecodeStrategy(device);
            var lce = new LceDecodeStrategy(device);

            Assert.Equal("LCE", lce.Name);
            // Strategies built on the same device category get different ids.
            Assert.NotEqual(cde.Id, lce.Id);
        }

        [Fact]
        public void Lce_GivesCounterSpeedAndTension_AndSkipsABlankField()
        {
            var strategy = new LceDecodeStrategy(new UniqueCategory("Test"));
            DistanceObservation counter = null;
            SpeedObservation speed = null;
            ForceObservation tension = null;
            Source<DistanceObservation>(strategy.DataSource, "Counter").NewObservation += (s, e) => counter = e.Observation;
            Source<SpeedObservation>(strategy.DataSource, "Speed").NewObservation += (s, e) => speed = e.Observation;
            Source<ForceObservation>(strategy.DataSource, "Tension").NewObservation += (s, e) => tension = e.Observation;

            // The fields are counter, speed and tension. The empty speed field publishes nothing
            // while the others still do, and tension is read directly in kN.
            Decode(strategy, "$LCE,250.5,,12.5*4F\r\n", TimeSpan.FromSeconds(1));

            Assert.Equal(250.5, counter.Distance.Metres, 9);
            Assert.Null(speed);
            Assert.Equal(12.5, tension.Force.KiloNewtons, 9);
        }

        [Fact]
        public void CdeAndLce_ReadDotDecimalsUnderACommaCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var cde = new CdeDecodeStrategy(new UniqueCategory("Test"));
                var lce = new LceDecodeStrategy(new UniqueCategory("Test"));
                DistanceObservation count = null, counter = null;
                ForceObservation tension = null;
                Source<DistanceObservation>(cde.DataSource, "Cable Engine 1/Count").NewObservation += (s, e) => count = e.Observation;
                Source<ForceObservation>(cde.DataSource, "Cable Engine 1/Tension").NewObservation += (s, e) => tension = e.Observation;
                Source<DistanceObservation>(lce.DataSource, "Counter").NewObservation += (s, e) => counter = e.Observation;

                // 1250.5 cm gives 12.505 m and 35.5 x 100 N gives 3.55 kN, so a fractional count
                // and tension must parse with the dot under de-DE.
                Decode(cde, "$CDE,100,1250.5,35.5,A,500,12,M*00\r\n", TimeSpan.FromSeconds(1));
                Decode(lce, "$LCE,250.5,,12.5*4F\r\n", TimeSpan.FromSeconds(1));

                Assert.Equal(12.505, count.Distance.Metres, 9);
                Assert.Equal(3.55, tension.Force.KiloNewtons, 9);
                Assert.Equal(250.5, counter.Distance.Metres, 9);
            }
            finally
            {
                // Restores the culture so later tests are not run under de-DE.
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
