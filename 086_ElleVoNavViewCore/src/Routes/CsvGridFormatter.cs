using System.Collections.Generic;
using System.Globalization;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;

namespace ElleVo.NavViewCore.Routes
{
    /// <summary>
    /// An IRouteFormatter writing a route as CSV grid coordinates: a header line, then one line per
    /// node with its name, easting, northing and turn radius, in the unit given (the output CRS's).
    /// Positions go through the reprojector from the working geographic CRS to the output projected CRS.
    /// </summary>
    public class CsvGridFormatter : IRouteFormatter
    {
        private readonly IReprojector<Geographic2D, Projected2D> reprojector;
        private readonly Unit uom;

        public CsvGridFormatter(IReprojector<Geographic2D, Projected2D> reprojector, Unit uom)
        {
            this.reprojector = reprojector;
            this.uom = uom;
        }

        public string FormatHeader(IRoute route, IList<ExportNode> nodes)
        {
            return $"Name,Easting ({uom.Symbol}),Northing ({uom.Symbol}),Radius ({uom.Symbol})";
        }

        public string FormatNode(ExportNode node, int index)
        {
            var projected = reprojector.Reproject(node.Geographic2D);
            // A node without a radius leaves the radius column empty.
            var radius = node.HasRadius ? node.Radius.ToUnitType(uom).Value.ToString("0.000", CultureInfo.InvariantCulture) : string.Empty;
            return string.Join(",",
                CsvText.Field(node.Name),
                projected.Easting.ToUnitType(uom).Value.ToString("0.000", CultureInfo.InvariantCulture),
                projected.Northing.ToUnitType(uom).Value.ToString("0.000", CultureInfo.InvariantCulture),
                radius);
        }

        public string FormatFooter(IRoute route)
        {
            return string.Empty;
        }
    }
}
