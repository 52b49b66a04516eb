using System;
using System.Windows.Media.Media3D;
using ElleVo.Common.Units;

namespace ElleVo.Common.Helpers;

/// <summary>
/// Rotation matrices for the engineering frame X starboard, Y forward, Z up. Heading is positive
/// clockwise seen from above (bow to starboard), pitch positive bow up and roll positive
/// starboard down. The matrices take body-frame vectors to the levelled, north-aligned frame.
/// They follow WPF's row-vector convention (v' = v * M, so matrix.Transform(v)); in a product
/// A * B, A is applied first.
/// </summary>
public static class Matrix3DHelpers
{
    /// <summary>
    /// Roll is applied first, then pitch, then heading.
    /// </summary>
    public static Matrix3D GetRotationMatrix(Angle roll, Angle pitch, Angle heading)
    {
        // Column-vector form: R = Rz(-heading) * Rx(pitch) * Ry(roll).
        var r = Multiply(RotationZ(-heading.Radians), Multiply(RotationX(pitch.Radians), RotationY(roll.Radians)));
        return ToMatrix3D(r);
    }

    /// <summary>
    /// Pitch is applied first, then roll, then heading.
    /// </summary>
    public static Matrix3D GetPRHMatrix(Angle roll, Angle pitch, Angle heading)
    {
        // Column-vector form: R = Rz(-heading) * Ry(roll) * Rx(pitch).
        var r = Multiply(RotationZ(-heading.Radians), Multiply(RotationY(roll.Radians), RotationX(pitch.Radians)));
        return ToMatrix3D(r);
    }

    /// <summary>
    /// Swaps rows and columns; for a rotation matrix this is its inverse.
    /// </summary>
    public static Matrix3D Transpose(Matrix3D m)
    {
        return new Matrix3D(
            m.M11, m.M21, m.M31, m.OffsetX,
            m.M12, m.M22, m.M32, m.OffsetY,
            m.M13, m.M23, m.M33, m.OffsetZ,
            m.M14, m.M24, m.M34, m.M44);
    }

    // Right-handed rotations by angle (radians) about X, Y and Z, for column vectors.
    private static double[,] RotationX(double angle)
    {
        double c = Math.Cos(angle), s = Math.Sin(angle);
        return new[,] { { 1.0, 0.0, 0.0 }, { 0.0, c, -s }, { 0.0, s, c } };
    }

    private static double[,] RotationY(double angle)
    {
        double c = Math.Cos(angle), s = Math.Sin(angle);
        return new[,] { { c, 0.0, s }, { 0.0, 1.0, 0.0 }, { -s, 0.0, c } };
    }

    private static double[,] RotationZ(double angle)
    {
        double c = Math.Cos(angle), s = Math.Sin(angle);
        return new[,] { { c, -s, 0.0 }, { s, c, 0.0 }, { 0.0, 0.0, 1.0 } };
    }

    private static double[,] Multiply(double[,] a, double[,] b)
    {
        var result = new double[3, 3];
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                double sum = 0.0;
                for (int k = 0; k < 3; k++)
                {
                    sum += a[i, k] * b[k, j];
                }

                result[i, j] = sum;
            }
        }

        return result;
    }

    /// <summary>
    /// WPF multiplies row vectors, so its matrix is the transpose of the column-vector matrix.
    /// </summary>
    private static Matrix3D ToMatrix3D(double[,] r)
    {
        return new Matrix3D(
            r[0, 0], r[1, 0], r[2, 0], 0.0,
            r[0, 1], r[1, 1], r[2, 1], 0.0,
            r[0, 2], r[1, 2], r[2, 2], 0.0,
            0.0, 0.0, 0.0, 1.0);
    }
}
