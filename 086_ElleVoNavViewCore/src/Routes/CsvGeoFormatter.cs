using System.Collections.Generic;
using System.Globalization;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;

namespace ElleVo.NavViewCore.Routes
{
    /// <summary>
    /// An IRouteFormatter writing a route as CSV geographic coordinates: a header line, then one line
    /// per node with its name, latitude and longitude in signed decimal degrees and its turn radius in
    /// the unit given. Positions go through the reprojector from the working geographic CRS to the
    /// output one.
    /// </summary>
    public class CsvGeoFormatter : IRouteFormatter
    {
        private readonly IReprojector<Geographic2D, Geographic2D> reprojector;
        private readonly Unit uom;

        public CsvGeoFormatter(IReprojector<Geographic2D, Geographic2D> reprojector, Unit uom)
        {
            this.reprojector = reprojector;
            this.uom = uom;
        }

        public string FormatHeader(IRoute route, IList<ExportNode> nodes)
        {
            return $"Name,Latitude,Longitude,Radius ({uom.Symbol})";
        }

        public string FormatNode(ExportNode node, int index)
        {
            var geographic = reprojector.Reproject(node.Geographic2D);
            var radius = node.HasRadius ? node.Radius.ToUnitType(uom).Value.ToString("0.000", CultureInfo.InvariantCulture) : string.Empty;
            return string.Join(",",
                CsvText.Field(node.Name),
                geographic.Lat.DecimalDegrees.ToString("0.000000000", CultureInfo.InvariantCulture),
                geographic.Lon.DecimalDegrees.ToString("0.000000000", CultureInfo.InvariantCulture),
                radius);
        }

        public string FormatFooter(IRoute route)
        {
            return string.Empty;
        }
    }
}
