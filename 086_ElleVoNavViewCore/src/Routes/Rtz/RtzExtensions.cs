/*
 * Converts route export nodes into RTZ waypoints and writes a whole route as RTZ XML to a stream.
 * ToRtzStream builds a version 1.2 route whose waypoints come from ToWaypointArray, which calls
 * ToWaypoint per node; the shorter overload first builds the export nodes from the route's own
 * nodes.
 */
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace ElleVo.NavViewCore.Routes.Rtz
{
    public static class RtzExtensions
    {
        public static Waypoint ToWaypoint (this ExportNode node, int id, IReprojector<Geographic2D,Geographic2D> reprojector = null)
        {
            var point = node.Geographic2D;

            if(reprojector != null)
            {
                point = reprojector.Reproject(node.Geographic2D);
            }

            var wp = new Waypoint
            {
                id = id.ToString(),
                name = node.Name,
                position = new GM_Point
                {
                    lat = (decimal)point.Lat.DecimalDegrees,
                    lon = (decimal)point.Lon.DecimalDegrees
                },
            };

            // Nodes without a radius leave radiusSpecified false, so XmlSerializer omits the
            // radius attribute.
            if (node.HasRadius)
            {
                // XmlSerializer writes radius only when this companion flag is true; without it
                // the value is dropped.
                wp.radiusSpecified = true;
                wp.radius = (decimal)node.Radius.Metres;
            }

            return wp;
        }

        public static Waypoint[] ToWaypointArray (this IEnumerable<ExportNode> exportNodes, IReprojector<Geographic2D, Geographic2D> reprojector = null)
        {
            // Ids count from one in sequence order, so three nodes get ids "1", "2" and "3".
            return exportNodes.Select((item, i) => ToWaypoint(item, i +1, reprojector)).ToArray();
        }

        public static void ToRtzStream (this IRoute item, System.IO.Stream stream, IEnumerable<ExportNode> exportNodes, IReprojector<Geographic2D, Geographic2D> reprojector = null)
        {
            XmlSerializer xsSubmit = new XmlSerializer(typeof(Rtz.Route));

            var route = new Rtz.Route
            {
                version = "1.2",
                routeInfo = new RouteInfo { routeName = item.Name, routeAuthor = "NavView" },
                waypoints = new Waypoints { waypoint = exportNodes.ToWaypointArray(reprojector) }
            };

            xsSubmit.Serialize(stream, route);
        }

        public static void ToRtzStream(this IRoute item, System.IO.Stream stream, IReprojector<Geographic2D, Geographic2D> reprojector = null)
        {
            // The lazily evaluated node projection is enumerated once, inside ToWaypointArray.
            item.ToRtzStream(stream, item.Nodes.Select(ExportNode.Create), reprojector);
        }
    }
}
