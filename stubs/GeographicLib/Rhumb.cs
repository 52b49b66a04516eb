// Stand-in for GeographicLib: rhumb lines (loxodromes) on an ellipsoid of revolution.
using System;

namespace GeographicLib;

/// <summary>
/// Rhumb lines cross every meridian at the same azimuth α. Along one, the longitude changes as
/// Δλ = tan α Δψ, with ψ the isometric latitude, and the distance is s = ΔM / cos α, with M the meridian arc.
/// Both follow from s = √(Δλ² + Δψ²) · ΔM/Δψ, which stays exact for east-west lines, where ΔM/Δψ tends to the
/// radius of the parallel. The differences ΔM and Δψ are taken in closed forms that lose no precision for nearby
/// latitudes. The meridian arc is Helmert's series in the third flattening n, to n⁴, whose error is below a
/// nanometre for the Earth's ellipsoids; the exact flag is accepted and the same series serves both settings.
/// </summary>
public class Rhumb
{
    private readonly double a;
    private readonly double e2;
    private readonly double e;
    private readonly double n;
    private readonly double rectifyingRadius;
    private readonly double[] h;
    private readonly double[] hInverse;

    /// <param name="a">Equatorial radius, in metres.</param>
    /// <param name="f">Flattening.</param>
    /// <param name="exact">Whether GeographicLib would use the exact elliptic-integral forms.</param>
    public Rhumb(double a, double f, bool exact)
    {
        this.a = a;
        e2 = f * (2 - f);
        e = Math.Sqrt(e2);
        n = f / (2 - f);
        var n2 = n * n;
        var n3 = n2 * n;
        var n4 = n3 * n;

        // M(φ) = B0 (φ + Σ h[k] sin 2kφ), with μ = M / B0 the rectifying latitude.
        rectifyingRadius = a / (1 + n) * (1 + n2 / 4 + n4 / 64);
        h = new[]
        {
            -(3 * n / 2 - 9 * n3 / 16),
            15 * n2 / 16 - 15 * n4 / 32,
            -35 * n3 / 48,
            315 * n4 / 512,
        };

        // φ(μ) = μ + Σ hInverse[k] sin 2kμ, the footpoint latitude.
        hInverse = new[]
        {
            3 * n / 2 - 27 * n3 / 32,
            21 * n2 / 16 - 55 * n4 / 32,
            151 * n3 / 96,
            1097 * n4 / 512,
        };
    }

    /// <summary>
    /// The rhumb line between two points given in degrees: its azimuth and length. The shorter way round in
    /// longitude is taken.
    /// </summary>
    public RhumbData Inverse(double lat1, double lon1, double lat2, double lon2, GeodesicFlags outmask)
    {
        var phi1 = MathEx.ToRadians(lat1);
        var phi2 = MathEx.ToRadians(lat2);
        var lam12 = MathEx.ToRadians(MathEx.AngDiff(lon1, lon2));
        var psi12 = IsometricLatitudeDifference(phi1, phi2);
        var azimuth = MathEx.ToDegrees(Math.Atan2(lam12, psi12));
        var distance = Math.Sqrt(lam12 * lam12 + psi12 * psi12) * ArcPerIsometric(phi1, phi2);

        return new RhumbData
        {
            Latitude = lat2,
            Longitude = MathEx.AngNormalize(lon2),
            Azimuth = azimuth,
            Distance = distance,
        };
    }

    /// <summary>
    /// The rhumb line from a point (degrees) at an azimuth (degrees clockwise from north).
    /// </summary>
    public RhumbLine Line(double lat1, double lon1, double azi12)
    {
        return new RhumbLine(this, lat1, lon1, azi12);
    }

    /// <summary>
    /// The end of the rhumb line of length s12 (metres) at the given azimuth; NaN past a pole.
    /// </summary>
    internal void Direct(double lat1, double lon1, double azi12, double s12, out double lat2, out double lon2)
    {
        MathEx.SinCosD(azi12, out var salp, out var calp);
        var phi1 = MathEx.ToRadians(lat1);
        var mu2 = RectifyingLatitude(phi1) + s12 * calp / rectifyingRadius;
        if (Math.Abs(mu2) > Math.PI / 2)
        {
            lat2 = double.NaN;
            lon2 = double.NaN;
            return;
        }

        var phi2 = FromRectifyingLatitude(mu2);
        var lam12 = s12 * salp / ArcPerIsometric(phi1, phi2);
        lat2 = MathEx.ToDegrees(phi2);
        lon2 = MathEx.AngNormalize(lon1 + MathEx.ToDegrees(lam12));
    }

    /// <summary>μ = M(φ) / B0.</summary>
    private double RectifyingLatitude(double phi)
    {
        var result = phi;
        for (var k = 0; k < h.Length; k++)
        {
            result += h[k] * Math.Sin(2 * (k + 1) * phi);
        }

        return result;
    }

    /// <summary>
    /// The latitude whose rectifying latitude is μ: the footpoint series, polished by Newton's method on
    /// dμ/dφ = ρ(φ) / B0.
    /// </summary>
    private double FromRectifyingLatitude(double mu)
    {
        var phi = mu;
        for (var k = 0; k < hInverse.Length; k++)
        {
            phi += hInverse[k] * Math.Sin(2 * (k + 1) * mu);
        }

        for (var iteration = 0; iteration < 2; iteration++)
        {
            var sphi = Math.Sin(phi);
            var w = 1 - e2 * sphi * sphi;
            var rho = a * (1 - e2) / (w * Math.Sqrt(w));
            phi -= (RectifyingLatitude(phi) - mu) * rectifyingRadius / rho;
        }

        return Math.Max(-Math.PI / 2, Math.Min(Math.PI / 2, phi));
    }

    /// <summary>ΔM = B0 (Δφ + Σ h[k] (sin 2kφ2 - sin 2kφ1)), with each sine difference as a product.</summary>
    private double MeridianArcDifference(double phi1, double phi2)
    {
        var dphi = phi2 - phi1;
        var sum = phi1 + phi2;
        var result = dphi;
        for (var k = 0; k < h.Length; k++)
        {
            var m = k + 1;
            result += h[k] * 2 * Math.Cos(m * sum) * Math.Sin(m * dphi);
        }

        return rectifyingRadius * result;
    }

    /// <summary>
    /// Δψ for ψ(φ) = asinh(tan φ) - e atanh(e sin φ), from asinh x2 - asinh x1 = asinh(x2 √(1 + x1²) - x1 √(1 + x2²))
    /// and atanh y2 - atanh y1 = atanh((y2 - y1) / (1 - y1 y2)).
    /// </summary>
    private double IsometricLatitudeDifference(double phi1, double phi2)
    {
        var dsin = 2 * Math.Cos((phi1 + phi2) / 2) * Math.Sin((phi2 - phi1) / 2);
        var conformal = MathEx.Asinh(dsin / (Math.Cos(phi1) * Math.Cos(phi2)));
        var correction = e * MathEx.Atanh(e * dsin / (1 - e2 * Math.Sin(phi1) * Math.Sin(phi2)));
        return conformal - correction;
    }

    /// <summary>ΔM / Δψ; for equal latitudes its limit, the radius of the parallel N cos φ.</summary>
    private double ArcPerIsometric(double phi1, double phi2)
    {
        if (phi1 == phi2)
        {
            var sphi = Math.Sin(phi1);
            return a * Math.Cos(phi1) / Math.Sqrt(1 - e2 * sphi * sphi);
        }

        return MeridianArcDifference(phi1, phi2) / IsometricLatitudeDifference(phi1, phi2);
    }
}
