using System.Windows;
using ElleVo.Common.Cad;
using ElleVo.Common.Coordinates;

namespace ElleVo.Maps
{
    /// <summary>
    /// Extension forms of <see cref="Projection.ProjectToMap(PolylineNodeR)"/>: a node in grid
    /// coordinates becomes a node in map coordinates (y flipped), bulge and radius kept; a
    /// position becomes its map point.
    /// </summary>
    public static class ProjectToMapExtensions
    {
        public static PolylineNodeR ProjectToMap(this PolylineNodeR value) => Projection.ProjectToMap(value);

        public static PolylineNodeR ProjectToMap(this PolylineNodeRLabel value) => Projection.ProjectToMap(value);

        public static Point ProjectToMap(this Geographic2D value) => Projection.ProjectToMap(value);

        public static Point ProjectToMap(this Projected2D value) => Projection.ProjectToMap(value);
    }
}
