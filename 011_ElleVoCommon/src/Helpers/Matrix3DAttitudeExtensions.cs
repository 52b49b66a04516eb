using System;
using System.Windows.Media.Media3D;

using ElleVo.Common.Units;

namespace ElleVo.Common.Helpers;

/// <summary>
/// Heading, pitch and roll read back from a rotation matrix made as Matrix3DHelpers.GetRotationMatrix
/// makes them (roll first, then pitch, then heading; X starboard, Y forward, Z up; WPF row-vector
/// form), also after several such rotations have been multiplied together.
/// </summary>
public static class Matrix3DAttitudeExtensions
{
    /// <summary>
    /// Clockwise from the Y axis (north), 0 up to 360 degrees.
    /// </summary>
    public static Angle Heading(this Matrix3D matrix)
    {
        var degrees = Math.Atan2(matrix.M21, matrix.M22) * 180.0 / Math.PI;
        if (degrees < 0)
            degrees += 360.0;
        return Angle.FromDegrees(degrees);
    }

    /// <summary>
    /// Bow up positive, -90 to 90 degrees.
    /// </summary>
    public static Angle Pitch(this Matrix3D matrix)
    {
        return Angle.FromRadians(Math.Asin(Math.Max(-1.0, Math.Min(1.0, matrix.M23))));
    }

    /// <summary>
    /// Starboard down positive, -180 to 180 degrees.
    /// </summary>
    public static Angle Roll(this Matrix3D matrix)
    {
        return Angle.FromRadians(Math.Atan2(-matrix.M13, matrix.M33));
    }
}
