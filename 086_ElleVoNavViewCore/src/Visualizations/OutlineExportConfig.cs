/*
 * Holds the settings for exporting outlines: source files, vehicle name, X/Y offsets and scale
 * factors, a MaxError value, format and output directory. It also provides a fixed list of export
 * formats paired with their display labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.NavViewCore.Visualizations
{
    public class OutlineExportConfig
    {
        /// <summary>
        /// Bounds for MaxError; nothing in this class enforces them.
        /// </summary>
        public const double MinMaxError = 0.001;
        public const double MaxMaxError = 10;

        /// <summary>
        /// A new iterator is produced on each read. It yields GeoJSON, WKT and WKB in that order.
        /// </summary>
        public static IEnumerable<Tuple<OutlineExportFormat, string>> ExportFormatOptions
        {
            get
            {
                yield return Tuple.Create(OutlineExportFormat.GeoJson, "GEOJSON");
                yield return Tuple.Create(OutlineExportFormat.WKT, "WKT (Well-Known Text)");
                yield return Tuple.Create(OutlineExportFormat.WKB, "WKB (Well-Known Binary)");
            }
        }

        public OutlineExportConfig()
        {
        }

        /// <summary>
        /// A copy constructor. FileNames gets its own array, so editing the copy's array leaves the
        /// source unchanged. A null FileNames on the source makes ToArray throw.
        /// </summary>
        public OutlineExportConfig(OutlineExportConfig other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            this.FileNames = other.FileNames.ToArray();
            this.VehicleName = other.VehicleName;
            this.Dx = other.Dx;
            this.Dy = other.Dy;
            this.ScaleFactorX = other.ScaleFactorX;
            this.ScaleFactorY = other.ScaleFactorY;
            this.MaxError = other.MaxError;
            this.ExportFormat = other.ExportFormat;
            this.OutputDirectory = other.OutputDirectory;
        }

        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        public string[] FileNames { get; set; } = Array.Empty<string>();
        public string VehicleName { get; set; }
        public double Dx { get; set; }
        public double Dy { get; set; }
        public double ScaleFactorX { get; set; }
        public double ScaleFactorY { get; set; }
        /// <summary>
        /// The default of 0.01 lies inside the MinMaxError to MaxMaxError range.
        /// </summary>
        public double MaxError { get; set; } = 0.01;
        public OutlineExportFormat ExportFormat { get; set; }
        public string OutputDirectory { get; set; }
    }
}
