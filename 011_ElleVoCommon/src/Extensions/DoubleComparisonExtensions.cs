using System;

namespace ElleVo.Common.Extensions;

public static class DoubleComparisonExtensions
{
    /// <summary>
    /// Whether the two values are equal to within the tolerance (by default a relative 1e-9 of the
    /// larger magnitude, and at least 1e-12), so that values that went through arithmetic or text
    /// compare as equal. Two NaNs are equal.
    /// </summary>
    public static bool IsEqualTo(this double value, double other, double tolerance = double.NaN)
    {
        if (double.IsNaN(value) || double.IsNaN(other))
            return double.IsNaN(value) && double.IsNaN(other);
        if (value.Equals(other))
            return true;

        if (double.IsNaN(tolerance))
            tolerance = Math.Max(1e-12, 1e-9 * Math.Max(Math.Abs(value), Math.Abs(other)));

        return Math.Abs(value - other) <= tolerance;
    }
}
