using System.Collections.Generic;
using System.Globalization;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;

namespace ElleVo.NavViewCore.Routes
{
    /// <summary>
    /// An IRouteFormatter for NaviPac run lines (.rln): the line name in double quotes, one line per
    /// node with easting, northing and turn radius (0 for none) in the unit given, and a blank line
    /// that ends the run line. Positions go through the reprojector from the working geographic CRS to
    /// the output projected CRS.
    /// </summary>
    public class NavipacRln : IRouteFormatter
    {
        private readonly IReprojector<Geographic2D, Projected2D> reprojector;
        private readonly Unit uom;

        public NavipacRln(IReprojector<Geographic2D, Projected2D> reprojector, Unit uom)
        {
            this.reprojector = reprojector;
            this.uom = uom;
        }

        public string FormatHeader(IRoute route, IList<ExportNode> nodes)
        {
            return "\"" + route.Name + "\"";
        }

        public string FormatNode(ExportNode node, int index)
        {
            var projected = reprojector.Reproject(node.Geographic2D);
            var radius = node.HasRadius ? node.Radius.ToUnitType(uom).Value : 0.0;
            return string.Format(CultureInfo.InvariantCulture, "{0:0.000} {1:0.000} {2:0.000}",
                projected.Easting.ToUnitType(uom).Value,
                projected.Northing.ToUnitType(uom).Value,
                radius);
        }

        /// <summary>
        /// A run line ends at a blank line. The exporter leaves an empty footer out altogether, so the
        /// footer is a line break: written as a line of its own, it leaves blank lines after the nodes.
        /// </summary>
        public string FormatFooter(IRoute route)
        {
            return System.Environment.NewLine;
        }
    }
}
