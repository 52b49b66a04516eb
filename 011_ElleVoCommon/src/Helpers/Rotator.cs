using System;

namespace ElleVo.Common.Helpers;

/// <summary>
/// Plane rotation of a vector.
/// </summary>
public static class Rotator
{
    /// <summary>
    /// Rotates (x, y) anticlockwise by <paramref name="angleDegrees"/> (clockwise for a negative
    /// angle): e.g. (0, 10) rotated by -90° gives (10, 0).
    /// </summary>
    public static void Rotate(double x, double y, double angleDegrees, out double rotatedX, out double rotatedY)
    {
        var radians = angleDegrees * Math.PI / 180.0;
        var cos = Math.Cos(radians);
        var sin = Math.Sin(radians);
        rotatedX = x * cos - y * sin;
        rotatedY = x * sin + y * cos;
    }
}
