using System.Windows;
using System.Windows.Media.Media3D;

namespace ElleVo.Common.Extensions;

public static class PointExtensions
{
    /// <summary>
    /// Whether both coordinates are finite numbers (neither NaN nor infinite).
    /// </summary>
    public static bool IsValid(this Point point)
    {
        return !double.IsNaN(point.X) && !double.IsInfinity(point.X) &&
               !double.IsNaN(point.Y) && !double.IsInfinity(point.Y);
    }

    /// <summary>
    /// The point half way between the two.
    /// </summary>
    public static Point MidPoint(this Point point, Point other)
    {
        return new Point((point.X + other.X) / 2.0, (point.Y + other.Y) / 2.0);
    }

    /// <summary>
    /// The point in the X/Y plane, Z dropped.
    /// </summary>
    public static Point ToPoint(this Point3D point)
    {
        return new Point(point.X, point.Y);
    }
}
