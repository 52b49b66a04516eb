using System;
using System.Windows;

namespace ElleVo.Common.Extensions;

public static class OffLineDistanceExtensions
{
    /// <summary>
    /// The perpendicular distance of the point from the line through start and end (not just the
    /// segment between them), signed: positive when the point lies to the right of the direction
    /// from start to end with Y pointing up, negative to the left. When start and end coincide
    /// there is no direction, and the plain distance to start is returned.
    /// </summary>
    public static double OffLineDistance(this Point point, Point start, Point end)
    {
        var direction = end - start;
        var length = direction.Length;
        if (length == 0)
            return (point - start).Length;

        // The cross product of the line direction and the offset to the point, divided by the
        // line length, is the signed height of the point over the line.
        return Vector.CrossProduct(point - start, direction) / length;
    }
}
