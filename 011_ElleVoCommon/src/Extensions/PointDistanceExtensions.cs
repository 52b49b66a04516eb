using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace ElleVo.Common;

/// <summary>
/// Distances between WPF points.
/// </summary>
public static class PointDistanceExtensions
{
    /// <summary>
    /// The straight line distance between the two points.
    /// </summary>
    public static double DistanceTo(this Point point, Point other)
    {
        return (other - point).Length;
    }

    /// <summary>
    /// The straight line distance between the two points in space.
    /// </summary>
    public static double DistanceTo(this Point3D point, Point3D other)
    {
        return (other - point).Length;
    }

    /// <summary>
    /// The distance between the two points in the X/Y plane, heights left out.
    /// </summary>
    public static double HorizontalDistanceTo(this Point3D point, Point3D other)
    {
        var dx = other.X - point.X;
        var dy = other.Y - point.Y;
        return Math.Sqrt(dx * dx + dy * dy);
    }
}
