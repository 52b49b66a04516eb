/*
 * Converts WPF points into a NetTopologySuite LineString, taking X and Y as the coordinate pair.
 */
using NetTopologySuite.Geometries;
using System.Collections.Generic;
using System.Windows;
using Point = System.Windows.Point;
using System.Linq;

namespace ElleVo.NavViewCore.Visualizations
{
    internal static class GeometryExtensions
    {
        public static LineString ToLineString(this GeometryFactory geometryFactory, IEnumerable<Point> points)
        {
            // The points are materialized once into an array before the factory uses them.
            var coordinates = points.Select(p => new Coordinate(p.X, p.Y)).ToArray();
            return geometryFactory.CreateLineString(coordinates);
        }
    }
}
