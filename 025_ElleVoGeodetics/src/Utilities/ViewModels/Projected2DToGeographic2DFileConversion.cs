/*
 * Converts delimited-file rows from a projected CRS to a geographic 2D one with a reprojector
 * built once for the CRS pair. ApplyHeaderConversion names the longitude and latitude target
 * columns in a header row. ApplyDataRowConversion reads a row's easting and northing in the source
 * unit, reprojects them and writes latitude and longitude back. Both work on a copy of the list.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.TextFile;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Models;
using System;
using System.Collections.Generic;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
    internal class Projected2DToGeographic2DFileConversion : IFileConversion
    {
        public Projected2DToGeographic2DFileConversion(Projected2DFileConversionSource source, Geographic2DFileConversionTarget target, IGeodesy geodesy)
        {
            Source = source;
            Target = target;

            Reprojector = ReprojectorFactory.CreateFromCrs(source.SourceCrs, target.TargetCrs, geodesy);
        }

        public Projected2DFileConversionSource Source { get; }
        public Geographic2DFileConversionTarget Target { get; }
        public IReprojector Reprojector { get; }

        public IList<string> ApplyHeaderConversion(IList<string> input, int headerRowIndex, TextFileSchema schema)
        {
            // An out-of-range header index returns the input itself unchanged.
            if (headerRowIndex < 0 || headerRowIndex >= input.Count)
            {
                return input;
            }

            var output = new List<string>(input);
            var headerRow = output[headerRowIndex]
                .Split(schema.GetDelimiter());

            if (headerRow.Length > Target.LongitudeColumnIndex)
            {
                headerRow[Target.LongitudeColumnIndex] = "Longitude";
            }

            if (headerRow.Length > Target.LatitudeColumnIndex)
            {
                headerRow[Target.LatitudeColumnIndex] = "Latitude";
            }

            output[headerRowIndex] = string.Join(schema.GetDelimiter().ToString(), headerRow);

            return output;
        }

        public IList<string> ApplyDataRowConversion(IList<string> input)
        {
            // A row with fewer fields than the northing or easting index is rejected before any
            // parsing.
            if (input.Count < Source.NorthingColumnIndex)
            {
                throw new ArgumentOutOfRangeException("Northing column index");
            }

            if (input.Count < Source.EastingColumnIndex)
            {
                throw new ArgumentOutOfRangeException("Easting column index");
            }

            var output = new List<string>(input);
            // Hemisphere letters are trimmed from both ends only, so 4512345.2N becomes 4512345.2
            // and 512345.6E becomes 512345.6, while letters inside the text stay. The number is
            // then read with the source culture as a length in the source unit.
            var northing = Length.Parse(input[Source.NorthingColumnIndex].Trim('N', 'n', 'S', 's'), Source.Culture, Source.Unit);
            var easting = Length.Parse(input[Source.EastingColumnIndex].Trim('E', 'e', 'W', 'w'), Source.Culture, Source.Unit);

            var sourceCoordinate = new Projected2D(easting, northing)
            {
                CrsCode = Source.SourceCrs.CrsCode
            };

            var targetCoordinate = (Geographic2D)Reprojector.Reproject(sourceCoordinate);

            // Each axis uses its own format string with the target culture.
            output[Target.LatitudeColumnIndex] = targetCoordinate.Lat.ToString(Target.LatitudeFormat, Target.Culture);
            output[Target.LongitudeColumnIndex] = targetCoordinate.Lon.ToString(Target.LongitudeFormat, Target.Culture);

            return output;
        }
    }
}
