/*
 * Checks configuration objects and tables: the filter gate's range test and its XML round trip,
 * the filter calculation config's XML element, the lookup table importer's handling of CSV lines,
 * and the reading of older seabed elevation settings. Each round trip writes with ToXElement,
 * reads into a fresh object with FromXElement and compares with Equals. The importer tests write a
 * temporary file and delete it in finally, so a failed assertion does not leave it behind.
 */
using System;
using System.IO;
using System.Xml.Linq;
using ElleVo.Calculations.FilterCalc;
using ElleVo.Calculations.Models;
using ElleVo.Common.Units;
using Xunit;

namespace ElleVo.Calculations.Tests
{
    // Settings and tables that the calculations read, checked without the calculations
    // themselves, which need WPF to load.
    public class ConfigTests
    {
        [Fact]
        public void FilterGateRejectsASpikeAndKeepsItsRangeWhenSaved()
        {
            // The distance filter's default gate: 0.1 m to 10000 m.
            var gate = new FilterGateConfig<Length>(e => (Length?)e) { Min = Length.FromMetres(0.1), Max = Length.FromMetres(10000) };

            Assert.True(gate.Accepts(Length.FromMetres(25)));
            // 25000 m is above Max and 0.05 m is below Min, so both fall outside the gate.
            Assert.False(gate.Accepts(Length.FromMetres(25000)));
            Assert.False(gate.Accepts(Length.FromMetres(0.05)));

            // The loaded gate is built with the same XElement-to-Length? conversion as the saved
            // one.
            var loaded = new FilterGateConfig<Length>(e => (Length?)e);
            loaded.FromXElement(gate.ToXElement("GateConfig"));
            Assert.Equal(gate, loaded);

            // Gating switched off lets the spike through.
            loaded.Enabled = false;
            Assert.True(loaded.Accepts(Length.FromMetres(25000)));
        }

        [Fact]
        public void FilterConfigElementCarriesTheIdAndTypeTheFactoriesRead()
        {
            var id = Guid.NewGuid();
            var config = new FilterCalcConfig(id, "Distance Filter Calculation") { Period = 25, FilterType = ElleVo.Common.Filters.FilterStrategyType.EMA };

            var element = config.ToXElement("Calculation");
            // The Type attribute carries the name given to the constructor and the Id child holds
            // the Guid; the second config is built from those two before FromXElement fills in the
            // rest.
            Assert.Equal("Distance Filter Calculation", (string)element.Attribute("Type"));

            var loaded = new FilterCalcConfig((Guid)element.Element("Id"), "Distance Filter Calculation");
            loaded.FromXElement(element);
            Assert.Equal(config, loaded);
        }

        [Fact]
        public void LookupTableImportSkipsHeaderAndBadLines()
        {
            var file = Path.GetTempFileName();
            try
            {
                // Of these six lines, the header "Key,Value", "oops" and "3,x" cannot be read as
                // two numbers and are skipped, leaving keys 1, 2 and 4, hence Count 3.
                File.WriteAllLines(file, new[] { "Key,Value", "1,10", "2,20", "oops", "3,x", "4,40" });

                var table = LookupTableImporter.Import(file);

                Assert.Equal(3, table.Count);
                Assert.Equal(20.0, (double)table[2.0]);
                // A double index looks up by key (2.0 gives 20), while the int index 2 gives 40,
                // the third kept row, so the two indexers are not interchangeable.
                Assert.Equal(40.0, (double)table[2]);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void LookupTableWithARepeatedKeyIsRefused()
        {
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(file, new[] { "1,10", "1,11" });
                // A repeated key 1 makes Import throw ArgumentException rather than keep either
                // value.
                Assert.Throws<ArgumentException>(() => LookupTableImporter.Import(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void SeabedElevationOldSettingsReadTheAltitudeFromItsSource()
        {
            // Settings saved before the observation setup existed name only the altitude source.
            var altitudeId = Guid.NewGuid();
            var config = new ElleVo.Calculations.SeabedElevation.Models.SeabedElevationConfig();
            config.FromXElement(new XElement("Config",
                new XElement("Name", "Seabed"),
                new XElement("AltitudeDataSourceId", altitudeId)));

            // With no observation setup element saved, the config builds one of source type
            // Observation that points at the saved AltitudeDataSourceId.
            Assert.Equal(ElleVo.NavViewCore.Observations.ObservationDataProviderSourceType.Observation, config.ObservationSetupConfig.SourceType);
            Assert.Equal(altitudeId, config.ObservationSetupConfig.DataSourceId);
        }
    }
}
