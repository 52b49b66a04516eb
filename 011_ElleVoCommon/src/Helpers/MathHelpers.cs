using System;

namespace ElleVo.Common.Helpers;

public static class MathHelpers
{
    /// <summary>
    /// Limits value to the range min..max: below min gives min, above max gives max, anything in
    /// between is returned unchanged. For example Clamp(-5, 0, 1000) is 0 and Clamp(2000, 0, 1000)
    /// is 1000.
    /// </summary>
    public static T Clamp<T>(this T value, T min, T max) where T : IComparable<T>
    {
        if (value.CompareTo(min) < 0)
            return min;
        if (value.CompareTo(max) > 0)
            return max;
        return value;
    }

    /// <summary>
    /// Linear interpolation from a (fraction 0) to b (fraction 1); fractions outside 0..1
    /// extrapolate. For example Lerp(10, 20, 0.4) is 14.
    /// </summary>
    public static double Lerp(double a, double b, double fraction)
    {
        return a + (b - a) * fraction;
    }
}
