/*
 * Reads a geometry from a file, transforms it and writes it out again. An affine transformation
 * first scales by the X and Y factors and then translates by dx and dy; Douglas-Peucker
 * simplification follows only for a positive tolerance. The output name and folder default from
 * the input file, and the task returned is the asynchronous export.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using ElleVo.Common.NetTopologySuite;
using ElleVo.NavViewCore.Visualizations;
using NetTopologySuite.Geometries.Utilities;
using NetTopologySuite.Simplify;

namespace ElleVo.Vehicles
{
    /// <summary>
    /// Exports a vehicle outline file as a geometry: scaled, then shifted by dx/dy, then simplified
    /// to within maxError, and written in the chosen format.
    /// </summary>
    public static class OutlineToGeoJson
    {
        public static Task ExportGeometryFile(string inFile, string outFile, double dx, double dy,
            double scaleFactorX, double scaleFactorY, double maxError, OutlineExportFormat exportFormat, string outputDirectory)
        {
            var geometry = GeometryHelpers.ReadGeometryFile(inFile);

            // Scale is composed before translate, so the offsets are not scaled: with factors 2
            // and 3 and dx 10, dy 5, the point (1, 2) becomes (12, 11).
            var transformation = new AffineTransformation();
            transformation.Scale(scaleFactorX, scaleFactorY);
            transformation.Translate(dx, dy);
            geometry = transformation.Transform(geometry);

            // A tolerance of zero or less leaves the geometry as transformed.
            if (maxError > 0)
                geometry = DouglasPeuckerSimplifier.Simplify(geometry, maxError);

            // Without an output name, the input's base name takes the format's extension, e.g.
            // outline.txt exported as WKT becomes outline.wkt, in the input's folder unless a
            // directory is given.
            if (String.IsNullOrEmpty(outFile))
                outFile = Path.GetFileNameWithoutExtension(inFile) + Extension(exportFormat);
            var directory = String.IsNullOrEmpty(outputDirectory) ? Path.GetDirectoryName(inFile) : outputDirectory;

            return GeometryHelpers.ExportGeometryAsync(geometry, Path.Combine(directory, outFile));
        }

        /// <summary>
        /// WKT and WKB get their own extensions; any other format value falls back to .geojson.
        /// </summary>
        private static string Extension(OutlineExportFormat format)
        {
            switch (format)
            {
                case OutlineExportFormat.WKT:
                    return ".wkt";
                case OutlineExportFormat.WKB:
                    return ".wkb";
                default:
                    return ".geojson";
            }
        }
    }
}
