/*
 * Classifies a geometry as null, point, line or polygon.
 */
namespace ElleVo.Gis.Layers
{
    enum GisGeometryType
    {
        Null,
        Point,
        Line,
        Polygon
    }
}
