// Stand-in for GeographicLib: geodesics on an ellipsoid of revolution (inverse problem and lines for the direct problem).
using System;

namespace GeographicLib;

/// <summary>
/// Geodesics on an ellipsoid, solved on the auxiliary sphere (Bessel, Helmert; Karney 2013, eqs. 7, 8, 38, 39):
/// the distance s = b ∫ w dσ, the longitude λ = ω - f sin α0 ∫ (2 - f) / (1 + (1 - f) w) dσ and the reduced
/// length and geodesic scales through J = ∫ (w - 1/w) dσ, where w = √(1 + k² sin²σ) and k² = e'² cos²α0.
/// The integrals are evaluated by Gauss-Legendre quadrature, to double precision. The inverse problem iterates on
/// the longitude on the auxiliary sphere, as Vincenty's method does; that iteration converges for all but nearly
/// antipodal points, which survey and route work does not meet.
/// </summary>
public class Geodesic
{
    private const int MaxIterations = 100;
    private static readonly double Tiny = Math.Sqrt(double.Epsilon);

    private readonly double f;
    private readonly double f1;
    private readonly double b;
    private readonly double ep2;

    /// <param name="a">Equatorial radius, in metres.</param>
    /// <param name="f">Flattening.</param>
    public Geodesic(double a, double f)
    {
        this.f = f;
        f1 = 1 - f;
        b = a * f1;
        ep2 = f * (2 - f) / (f1 * f1);
    }

    /// <summary>
    /// The shortest geodesic between two points given in degrees: its length and the azimuths at both ends.
    /// </summary>
    public GeodesicData Inverse(double lat1, double lon1, double lat2, double lon2, GeodesicFlags outmask)
    {
        Solve(lat1, lon1, lat2, lon2, out var s12, out var azi1, out var azi2, out _, out _, out _, out _);
        return new GeodesicData
        {
            Latitude = lat2,
            Longitude = MathEx.AngNormalize(lon2),
            Azimuth1 = azi1,
            Azimuth2 = azi2,
            Distance = s12,
        };
    }

    /// <summary>
    /// The inverse problem with the reduced length m12 (metres) and the geodesic scales M12 and M21.
    /// Returns the arc length on the auxiliary sphere, in degrees.
    /// </summary>
    public double Inverse(double lat1, double lon1, double lat2, double lon2,
        out double s12, out double azi1, out double azi2, out double m12, out double M12, out double M21)
    {
        Solve(lat1, lon1, lat2, lon2, out s12, out azi1, out azi2, out m12, out M12, out M21, out var a12);
        return a12;
    }

    /// <summary>
    /// The geodesic leaving a point (degrees) at an azimuth (degrees clockwise from north).
    /// </summary>
    public GeodesicLine Line(double lat1, double lon1, double azi1, GeodesicFlags caps)
    {
        return new GeodesicLine(this, lat1, lon1, azi1);
    }

    internal double F => f;

    internal double F1 => f1;

    internal double B => b;

    internal double Ep2 => ep2;

    /// <summary>Sine and cosine of the reduced latitude, tan β = (1 - f) tan φ.</summary>
    internal void ReducedLatitude(double lat, out double sbet, out double cbet)
    {
        MathEx.SinCosD(lat, out var sphi, out var cphi);
        sbet = f1 * sphi;
        cbet = cphi;
        var h = Math.Sqrt(sbet * sbet + cbet * cbet);
        sbet /= h;
        cbet = Math.Max(Tiny, cbet / h);
    }

    internal static double DistanceIntegral(double k2, double sig1, double sig2)
    {
        return GaussLegendre.Integrate(s => Dn(k2, s), sig1, sig2);
    }

    internal double LongitudeIntegral(double k2, double sig1, double sig2)
    {
        return GaussLegendre.Integrate(s => (2 - f) / (1 + f1 * Dn(k2, s)), sig1, sig2);
    }

    internal static double Dn(double k2, double sig)
    {
        var ssig = Math.Sin(sig);
        return Math.Sqrt(1 + k2 * ssig * ssig);
    }

    internal static double Tinyfied(double x) => Math.Max(Tiny, x);

    private void Solve(double lat1, double lon1, double lat2, double lon2,
        out double s12, out double azi1, out double azi2, out double m12, out double M12, out double M21, out double a12)
    {
        var lam12 = MathEx.ToRadians(MathEx.AngDiff(lon1, lon2));
        ReducedLatitude(lat1, out var sbet1, out var cbet1);
        ReducedLatitude(lat2, out var sbet2, out var cbet2);

        var omg12 = lam12;
        double salp1 = 0, calp1 = 1, salp0 = 0, calp0 = 1, sig1 = 0, sig12 = 0, k2 = 0;
        for (var iteration = 0; iteration < MaxIterations; iteration++)
        {
            var somg12 = Math.Sin(omg12);
            var comg12 = Math.Cos(omg12);
            salp1 = cbet2 * somg12;
            calp1 = cbet1 * sbet2 - sbet1 * cbet2 * comg12;
            var ssig12 = Math.Sqrt(salp1 * salp1 + calp1 * calp1);
            var csig12 = sbet1 * sbet2 + cbet1 * cbet2 * comg12;
            sig12 = Math.Atan2(ssig12, csig12);
            if (ssig12 == 0)
            {
                // Coincident points (or points along a meridian, where the direction is the meridian's).
                salp1 = 0;
                calp1 = sbet2 * cbet1 - sbet1 * cbet2 >= 0 ? 1 : -1;
                salp0 = 0;
                calp0 = 1;
                sig1 = Math.Atan2(sbet1, calp1 * cbet1);
                k2 = ep2;
                break;
            }

            salp1 /= ssig12;
            calp1 /= ssig12;
            salp0 = salp1 * cbet1;
            calp0 = Math.Sqrt(calp1 * calp1 + salp1 * sbet1 * (salp1 * sbet1));
            sig1 = Math.Atan2(sbet1, calp1 * cbet1);
            k2 = ep2 * calp0 * calp0;

            var next = lam12 + f * salp0 * LongitudeIntegral(k2, sig1, sig1 + sig12);
            var change = Math.Abs(next - omg12);
            omg12 = next;
            if (change <= 1e-15)
            {
                break;
            }
        }

        var sig2 = sig1 + sig12;
        s12 = b * DistanceIntegral(k2, sig1, sig2);
        azi1 = MathEx.ToDegrees(Math.Atan2(salp1, calp1));

        // Forward azimuth at the end point: tan α2 = sin α0 / (cos α0 cos σ2).
        azi2 = MathEx.ToDegrees(Math.Atan2(salp0, calp0 * Math.Cos(sig2)));
        a12 = MathEx.ToDegrees(sig12);

        Lengths(k2, sig1, sig2, out m12, out M12, out M21);
    }

    /// <summary>
    /// The reduced length m12 (metres) and the geodesic scales M12, M21 between σ1 and σ2 (Karney 2013, eqs. 38, 39).
    /// </summary>
    internal void Lengths(double k2, double sig1, double sig2, out double m12, out double M12, out double M21)
    {
        var ssig1 = Math.Sin(sig1);
        var csig1 = Math.Cos(sig1);
        var ssig2 = Math.Sin(sig2);
        var csig2 = Math.Cos(sig2);
        var dn1 = Dn(k2, sig1);
        var dn2 = Dn(k2, sig2);

        // J12 = ∫ (w - 1/w) dσ = ∫ k² sin²σ / w dσ
        var j12 = GaussLegendre.Integrate(s =>
        {
            var ss = Math.Sin(s);
            return k2 * ss * ss / Dn(k2, s);
        }, sig1, sig2);

        m12 = b * (dn2 * (csig1 * ssig2) - dn1 * (ssig1 * csig2) - csig1 * csig2 * j12);

        var csig12 = Math.Cos(sig2 - sig1);
        var t = k2 * (ssig2 - ssig1) * (ssig2 + ssig1) / (dn1 + dn2);
        M12 = csig12 + (t * ssig2 - csig2 * j12) * ssig1 / dn1;
        M21 = csig12 - (t * ssig1 - csig1 * j12) * ssig2 / dn2;
    }
}
