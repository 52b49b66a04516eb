namespace ElleVo.LaybackConnection.Models
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;

    using ElleVo.Common;
    using ElleVo.Common.Units;
    using ElleVo.Framework;
    using ElleVo.LaybackConnection.ViewModels;
    using ElleVo.NavViewCore.Routes;

    /// <summary>
    /// Reads a lay table (route station and layback on each line) from a text file laid out as the
    /// user describes it in the import dialog.
    /// </summary>
    internal class GenericLayTableImporter
    {
        /// <summary>
        /// The columns a lay table line can hold: the station and the layback at it.
        /// </summary>
        public static IEnumerable<FieldDefinitionDataType> FieldTypes => new[]
        {
            new FieldDefinitionDataType { FieldType = FieldType.Name, Name = "Name" },
            new FieldDefinitionDataType { FieldType = FieldType.StationDistance, Name = "Station" },
            new FieldDefinitionDataType { FieldType = FieldType.Distance, Name = "Layback" },
        };

        /// <summary>
        /// Asks for the file layout, then reads it; empty when the dialog is cancelled or no line
        /// holds both a station and a layback.
        /// </summary>
        public async Task<IEnumerable<StationLayback>> LoadLayTableAsync(string fileName)
        {
            var viewModel = new ImportLayTableViewModel();

            if (!DialogHelper.ShowDialog(viewModel, null,
                    new Dictionary<string, object> { { "SizeToContent", SizeToContent.WidthAndHeight } }).GetValueOrDefault())
            {
                return new List<StationLayback>();
            }

            var lines = await ImportHelpers.Import(fileName, viewModel.Settings, false);
            return FromLines(lines);
        }

        public static IList<StationLayback> FromLines(IEnumerable<List<FieldDefinition>> lines)
        {
            return (lines ?? Enumerable.Empty<List<FieldDefinition>>())
                .Select(FromLine)
                .Where(i => i != null)
                .ToList();
        }

        /// <summary>
        /// The station is read in the unit its column names (the distance unit when it names none
        /// that is known); the layback column is a length field. Null when either is missing or bad.
        /// </summary>
        private static StationLayback FromLine(List<FieldDefinition> line)
        {
            var stationField = line.FirstOrDefault(i => i.FieldType == FieldType.StationDistance);
            var laybackField = line.FirstOrDefault(i => i.FieldType == FieldType.Distance);
            if (stationField == null || laybackField == null)
            {
                return null;
            }

            if (!(laybackField.Field is StringField<Length> laybackValue) || !laybackValue.IsValid || laybackValue.Value.IsInvalid)
            {
                return null;
            }

            var unit = Length.DistanceUnitOfMeasureOptions.FirstOrDefault(i => string.Equals(i.Item2, stationField.UnitName, System.StringComparison.InvariantCultureIgnoreCase));
            var station = Length.Parse(stationField.GetFieldStringValue(), stationField.CultureInfo ?? CultureInfo.InvariantCulture,
                unit?.Item1 ?? Length.DistanceUnitOfMeasureCode, Length.Invalid);
            if (station.IsInvalid)
            {
                return null;
            }

            return new StationLayback { Station = station, Layback = laybackValue.Value };
        }
    }
}
