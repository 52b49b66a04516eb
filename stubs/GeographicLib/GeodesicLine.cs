// Stand-in for GeographicLib: a geodesic from a point at an azimuth, for the direct problem.
using System;

namespace GeographicLib;

public class GeodesicLine
{
    private readonly Geodesic geodesic;
    private readonly double lon1;
    private readonly double azi1;
    private readonly double salp0;
    private readonly double calp0;
    private readonly double sig1;
    private readonly double omg1;
    private readonly double k2;

    internal GeodesicLine(Geodesic geodesic, double lat1, double lon1, double azi1)
    {
        this.geodesic = geodesic;
        this.lon1 = lon1;
        this.azi1 = MathEx.AngNormalize(azi1);

        geodesic.ReducedLatitude(lat1, out var sbet1, out var cbet1);
        MathEx.SinCosD(azi1, out var salp1, out var calp1);

        // The azimuth where the geodesic crosses the equator, and the arc σ1 and longitude ω1 on the
        // auxiliary sphere from that crossing to the start point.
        salp0 = salp1 * cbet1;
        calp0 = Math.Sqrt(calp1 * calp1 + salp1 * sbet1 * (salp1 * sbet1));
        sig1 = Math.Atan2(sbet1, calp1 * cbet1);
        omg1 = Math.Atan2(salp0 * Math.Sin(sig1), Math.Cos(sig1));
        k2 = geodesic.Ep2 * calp0 * calp0;
    }

    /// <summary>
    /// The point at a distance (metres) along the line: its latitude, longitude and forward azimuth.
    /// </summary>
    public GeodesicData Position(double s12, GeodesicFlags outmask)
    {
        Solve(s12, out var lat2, out var lon2, out var azi2);
        return new GeodesicData
        {
            Latitude = lat2,
            Longitude = lon2,
            Azimuth1 = azi1,
            Azimuth2 = azi2,
            Distance = s12,
        };
    }

    /// <summary>
    /// The latitude and longitude (degrees) of the point at a distance (metres) along the line; returns the arc
    /// length on the auxiliary sphere, in degrees.
    /// </summary>
    public double Position(double s12, out double lat2, out double lon2)
    {
        return Solve(s12, out lat2, out lon2, out _);
    }

    private double Solve(double s12, out double lat2, out double lon2, out double azi2)
    {
        // Arc σ12 whose distance integral b ∫ w dσ is s12, by Newton's method.
        var target = s12 / geodesic.B;
        var sig12 = target / Math.Sqrt(1 + k2 / 2);
        for (var iteration = 0; iteration < 20; iteration++)
        {
            var residual = Geodesic.DistanceIntegral(k2, sig1, sig1 + sig12) - target;
            var step = residual / Geodesic.Dn(k2, sig1 + sig12);
            sig12 -= step;
            if (Math.Abs(step) < 1e-14)
            {
                break;
            }
        }

        var sig2 = sig1 + sig12;
        var ssig2 = Math.Sin(sig2);
        var csig2 = Math.Cos(sig2);

        var sbet2 = calp0 * ssig2;
        var cbet2 = Geodesic.Tinyfied(Math.Sqrt(salp0 * salp0 + calp0 * csig2 * (calp0 * csig2)));
        lat2 = MathEx.ToDegrees(Math.Atan2(sbet2, geodesic.F1 * cbet2));
        azi2 = MathEx.ToDegrees(Math.Atan2(salp0, calp0 * csig2));

        var omg2 = Math.Atan2(salp0 * ssig2, csig2);
        var lam12 = omg2 - omg1 - geodesic.F * salp0 * geodesic.LongitudeIntegral(k2, sig1, sig2);
        lon2 = MathEx.AngNormalize(lon1 + MathEx.ToDegrees(lam12));
        return MathEx.ToDegrees(sig12);
    }
}
