/*
 * Converts delimited-file rows from a geographic 2D CRS to a projected one with a reprojector
 * built once for the CRS pair and reused for every row. ApplyHeaderConversion names the easting
 * and northing target columns in a header row. ApplyDataRowConversion parses a row's latitude and
 * longitude, reprojects them and writes easting and northing back. Both write into a copy of the
 * list.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.TextFile;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Models;
using System;
using System.Collections.Generic;

namespace ElleVo.Geodetics.Utilities.ViewModels
{
    internal class Geographic2DToProjected2DFileConversion : IFileConversion
    {
        public Geographic2DToProjected2DFileConversion(Geographic2DFileConversionSource source, Projected2DFileConversionTarget target, IGeodesy geodesy)
        {
            Source = source;
            Target = target;

            Reprojector = ReprojectorFactory.CreateFromCrs(source.SourceCrs, target.TargetCrs, geodesy);
        }

        public Geographic2DFileConversionSource Source { get; }
        public Projected2DFileConversionTarget Target { get; }
        public IReprojector Reprojector { get; }

        public IList<string> ApplyHeaderConversion(IList<string> input, int headerRowIndex, TextFileSchema schema)
        {
            // An out-of-range header index returns the input itself, not a copy.
            if (headerRowIndex < 0 || headerRowIndex >= input.Count)
            {
                return input;
            }

            var output = new List<string>(input);
            // The line is split and rejoined on the schema delimiter. Names go only where the
            // target index lies within the header, so a three-field header leaves a target index
            // of 3 or more unnamed.
            var headerRow = output[headerRowIndex]
                .Split(schema.GetDelimiter());

            if (headerRow.Length > Target.EastingColumnIndex)
            {
                headerRow[Target.EastingColumnIndex] = "Easting";
            }

            if (headerRow.Length > Target.NorthingColumnIndex)
            {
                headerRow[Target.NorthingColumnIndex] = "Northing";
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
            // Only decimal degrees use the Latitude and Longitude parsers directly; other angle
            // units are parsed as Angle values in that unit.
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

            // The cast expects a Projected2D back for a projected target.
            var targetCoordinate = (Projected2D)Reprojector.Reproject(sourceCoordinate);

            // Both axes are converted from the reprojected length into the target unit and share
            // the one Format string. The target indexes must already exist in the row, since the
            // list indexer does not grow it.
            output[Target.NorthingColumnIndex] = targetCoordinate.Northing.ToUnitType(Target.Unit).ToString(Target.Format, Target.Culture);
            output[Target.EastingColumnIndex] = targetCoordinate.Easting.ToUnitType(Target.Unit).ToString(Target.Format, Target.Culture);

            return output;
        }        
    }
}
