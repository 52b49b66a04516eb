// Stand-in for GeographicLib: the angle helpers of GeographicLib's MathEx.
using System;

namespace GeographicLib;

public static class MathEx
{
    /// <summary>
    /// The difference y - x of two angles in degrees, reduced to [-180, 180].
    /// </summary>
    public static double AngDiff(double x, double y)
    {
        return AngNormalize(y - x);
    }

    /// <summary>
    /// An angle in degrees reduced to (-180, 180].
    /// </summary>
    internal static double AngNormalize(double x)
    {
        var y = Math.IEEERemainder(x, 360.0);
        return y == -180.0 ? 180.0 : y;
    }

    /// <summary>
    /// Sine and cosine of an angle in degrees, exact at multiples of 90 degrees.
    /// </summary>
    internal static void SinCosD(double x, out double sinx, out double cosx)
    {
        var r = Math.IEEERemainder(x, 360.0);
        var q = (int)Math.Round(r / 90.0);
        r -= 90.0 * q;
        r *= Math.PI / 180.0;
        var s = Math.Sin(r);
        var c = Math.Cos(r);
        switch (q & 3)
        {
            case 0: sinx = s; cosx = c; break;
            case 1: sinx = c; cosx = -s; break;
            case 2: sinx = -s; cosx = -c; break;
            default: sinx = -c; cosx = s; break;
        }

        if (sinx == 0)
        {
            sinx = 0;
        }

        if (cosx == 0)
        {
            cosx = 0;
        }
    }

    internal static double ToRadians(double degrees) => degrees * (Math.PI / 180.0);

    internal static double ToDegrees(double radians) => radians * (180.0 / Math.PI);

    internal static double Asinh(double x) => Math.Sign(x) * Math.Log(Math.Abs(x) + Math.Sqrt(x * x + 1.0));

    internal static double Atanh(double x) => 0.5 * Math.Log((1.0 + x) / (1.0 - x));
}
