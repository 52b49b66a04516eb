using System;
using System.Windows.Media;

namespace ElleVo.Common.Helpers;

/// <summary>
/// 2D affine matrices in WPF's row-vector convention (p' = p * M, so matrix.Transform(p)); in a
/// product A * B, A is applied first.
/// </summary>
public static class MatrixHelpers
{
    /// <summary>
    /// Counter-clockwise rotation about the origin by angle degrees: at 90 degrees (1, 0) maps to
    /// (0, 1).
    /// </summary>
    public static Matrix CreateRotationMatrix(double angle)
    {
        var radians = angle * Math.PI / 180.0;
        var sin = Math.Sin(radians);
        var cos = Math.Cos(radians);
        return new Matrix(cos, sin, -sin, cos, 0, 0);
    }

    /// <summary>
    /// Moves every point by (offsetX, offsetY).
    /// </summary>
    public static Matrix CreateTranslationMatrix(double offsetX, double offsetY)
    {
        return new Matrix(1, 0, 0, 1, offsetX, offsetY);
    }

    /// <summary>
    /// Scales about the origin; a negative factor mirrors that axis.
    /// </summary>
    public static Matrix CreateScaleMatrix(double scaleX, double scaleY)
    {
        return new Matrix(scaleX, 0, 0, scaleY, 0, 0);
    }
}
