using ElleVo.Common.Cad;

namespace ElleVo.Maps
{
    /// <summary>
    /// Extension forms of <see cref="Projection.ProjectToMap(PolylineNodeR)"/>: a node in grid
    /// coordinates becomes a node in map coordinates (y flipped), bulge and radius kept.
    /// </summary>
    public static class ProjectToMapExtensions
    {
        public static PolylineNodeR ProjectToMap(this PolylineNodeR value) => Projection.ProjectToMap(value);

        public static PolylineNodeR ProjectToMap(this PolylineNodeRLabel value) => Projection.ProjectToMap(value);
    }
}
