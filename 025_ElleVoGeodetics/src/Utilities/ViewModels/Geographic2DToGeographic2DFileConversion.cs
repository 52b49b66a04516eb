/*
 * Converts delimited-file rows from one geographic 2D CRS to another with a reprojector built once
 * for the CRS pair and reused for every row. ApplyHeaderConversion renames the target columns of a
 * header row. ApplyDataRowConversion parses, reprojects and rewrites a row's latitude and
 * longitude. Both write into a copy of the list.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.TextFile;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
    internal class Geographic2DToGeographic2DFileConversion : IFileConversion
    {
        public Geographic2DToGeographic2DFileConversion(Geographic2DFileConversionSource source, Geographic2DFileConversionTarget target, IGeodesy geodesy)
        {
            Source = source;
            Target = target;

            Reprojector = ReprojectorFactory.CreateFromCrs(source.SourceCrs, target.TargetCrs, geodesy);
        }

        public Geographic2DFileConversionSource Source { get; }
        public Geographic2DFileConversionTarget Target { get; }
        public IReprojector Reprojector { get; }

        public IList<string> ApplyHeaderConversion(IList<string> input, int headerRowIndex, TextFileSchema schema)
        {
            // An index outside the list returns the input itself, not a copy.
            if (headerRowIndex < 0 || headerRowIndex >= input.Count)
            {
                return input;
            }

            var output = new List<string>(input);
            // The line is split on the schema delimiter and rejoined with it, and a target index
            // beyond the header's width is skipped. With delimiter ',', header id,lon,lat and
            // target indexes 1 and 2, the result is id,Longitude,Latitude.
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
            if (input.Count < Source.LatitudeColumnIndex)
            {
                throw new ArgumentOutOfRangeException("Latitude column index");
            }

            if (input.Count < Source.LongitudeColumnIndex)
            {
                throw new ArgumentOutOfRangeException("Longitude column index");
            }

            var output = new List<string>(input);

            Latitude lat;
            Longitude lon;
            // Decimal degrees go straight to the Latitude and Longitude parsers; any other angle
            // unit is first parsed as an Angle in that unit, then wrapped.
            if (Source.Unit == AngleUnits.DecimalDegrees)
            {
                lat = Latitude.Parse(input[Source.LatitudeColumnIndex], Source.Culture);
                lon = Longitude.Parse(input[Source.LongitudeColumnIndex], Source.Culture);
            }
            else
            {
                lat = new Latitude(Angle.Parse(input[Source.LatitudeColumnIndex], Source.Culture, Source.Unit));
                lon = new Longitude(Angle.Parse(input[Source.LongitudeColumnIndex], Source.Culture, Source.Unit));
            }

            var sourceCoordinate = new Geographic2D(lat, lon)
            {
                CrsCode = Source.SourceCrs.CrsCode
            };

            // The cast expects the reprojector to hand back a Geographic2D. The target indexes
            // written next must already be inside the row, because the list indexer does not grow
            // it.
            var targetCoordinate = (Geographic2D)Reprojector.Reproject(sourceCoordinate);

            output[Target.LatitudeColumnIndex] = targetCoordinate.Lat.ToString(Target.LatitudeFormat, Target.Culture);
            output[Target.LongitudeColumnIndex] = targetCoordinate.Lon.ToString(Target.LongitudeFormat, Target.Culture);

            return output;
        }
    }
}
