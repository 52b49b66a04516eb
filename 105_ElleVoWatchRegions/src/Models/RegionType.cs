/*
 * Geometry kinds a region can take: point, line or polygon.
 */
using ElleVo.Common.Units;

namespace ElleVo.WatchRegions.Models
{
    internal enum RegionType
    {
        Point,
        Line,
        Polygon,
    }
}
