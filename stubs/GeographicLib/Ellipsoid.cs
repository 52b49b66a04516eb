// Stand-in for GeographicLib: properties of an ellipsoid of revolution.
using System;

namespace GeographicLib;

public class Ellipsoid
{
    private readonly double a;
    private readonly double e2;

    /// <param name="a">Equatorial radius, in metres.</param>
    /// <param name="f">Flattening.</param>
    public Ellipsoid(double a, double f)
    {
        this.a = a;
        e2 = f * (2 - f);
    }

    /// <summary>
    /// The radius of curvature in the prime vertical (normal to the meridian) at a latitude in degrees, in metres.
    /// </summary>
    public double TransverseCurvatureRadius(double lat)
    {
        MathEx.SinCosD(lat, out var sinphi, out _);
        return a / Math.Sqrt(1 - e2 * sinphi * sinphi);
    }
}
