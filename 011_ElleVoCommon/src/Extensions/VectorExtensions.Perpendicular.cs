using System;
using System.Windows;

namespace ElleVo.Common.Extensions;

public static partial class VectorExtensions
{
    /// <summary>
    /// The vector turned a quarter turn counter-clockwise in the east/north plane, (x, y) to (-y, x):
    /// to the left of the direction of travel. Times -1 gives the right.
    /// </summary>
    public static Vector GetPerpendicular(this Vector vector)
    {
        return new Vector(-vector.Y, vector.X);
    }

    /// <summary>
    /// The unit vector of a bearing in decimal degrees, clockwise from north (+Y): 0 gives
    /// (0, 1), 90 gives (1, 0).
    /// </summary>
    public static Vector BearingToVector(this double bearingDegrees)
    {
        var radians = bearingDegrees * Math.PI / 180.0;
        return new Vector(Math.Sin(radians), Math.Cos(radians));
    }

    /// <summary>
    /// The perpendicular dot product (2D cross product) x1·y2 - y1·x2: positive when other lies
    /// counter-clockwise of this vector, zero when they are parallel.
    /// </summary>
    public static double PerpDot(this Vector vector, Vector other)
    {
        return vector.X * other.Y - vector.Y * other.X;
    }

    /// <summary>
    /// The vector pointing the other way, (-x, -y).
    /// </summary>
    public static Vector Inverse(this Vector vector)
    {
        return new Vector(-vector.X, -vector.Y);
    }
}
