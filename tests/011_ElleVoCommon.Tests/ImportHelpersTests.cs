/*
 * Checks delimited-line parsing in ImportHelpers. A latitude whose unit text contains a comma
 * consumes several comma-separated parts without shifting later fields. ParseLine2 drops a
 * configured line prefix before splitting.
 */
using System.Linq;
using Xunit;

namespace ElleVo.Common.Tests
{
    public class ImportHelpersTests
    {
        /// <summary>
        /// Builds ImportSettings with the definitions in the given order, the order in which fields
        /// are read from a line.
        /// </summary>
        private static ImportSettings Settings(params DelimitedFieldDefinition[] definitions)
        {
            var settings = new ImportSettings();
            settings.FieldDefinitions.AddRange(definitions);
            return settings;
        }

        private static DelimitedFieldDefinition Text(string name, string unitName = "--") =>
            new DelimitedFieldDefinition(FieldType.String) { Name = name, UnitName = unitName };

        [Fact]
        public void FieldsAfterALatitudeSplitByItsUnitCommasAreNotShifted()
        {
            // "DD,MM" has two parts, so Latitude takes "12" and "30", joined as "12 30", and Depth
            // gets "5".
            var results = ImportHelpers.ParseLine("12,30,5", Settings(Text("Latitude", "DD,MM"), Text("Depth")));

            Assert.Equal(new[] { "12 30", "5" }, results.Select(r => (string)r.Value));
        }

        [Fact]
        public void LinesWithAPrefixAreReadAfterThePrefix()
        {
            var settings = Settings(Text("A"), Text("B"));
            settings.HasLinePrefix = true;
            settings.LinePrefix = "$D";

            var results = ImportHelpers.ParseLine2("$D,1,2", settings);

            Assert.Equal(new[] { "1", "2" }, results.Select(r => (string)r.Value));
        }
    }
}
