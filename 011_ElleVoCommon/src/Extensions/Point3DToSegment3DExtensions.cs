using System.Windows.Media.Media3D;

namespace ElleVo.Common.Extensions;

/// <summary>
/// The shortest vector from a point to a straight segment in space.
/// </summary>
public static class Point3DToSegment3DExtensions
{
    /// <summary>
    /// The vector from <paramref name="point"/> to the closest point of the segment from
    /// <paramref name="start"/> to <paramref name="end"/>: its length is the distance to the
    /// segment. The foot of the perpendicular is clamped to the ends, so beyond either end the
    /// vector points to that end; a segment of zero length is its start point.
    /// </summary>
    public static Vector3D Point3DToSegment3D(this Point3D point, Point3D start, Point3D end)
    {
        Vector3D segment = end - start;
        double lengthSquared = segment.LengthSquared;

        double t = lengthSquared > 0.0 ? Vector3D.DotProduct(point - start, segment) / lengthSquared : 0.0;
        if (t < 0.0) t = 0.0;
        else if (t > 1.0) t = 1.0;

        Point3D closest = start + t * segment;
        return closest - point;
    }
}
