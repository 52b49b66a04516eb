// Stand-in for GeographicLib: composite Gauss-Legendre quadrature for the geodesic integrals.
using System;

namespace GeographicLib;

/// <summary>
/// Integrates a smooth function over an interval: the interval is cut into pieces of at most
/// <see cref="MaxPiece"/> radians, each integrated with a 12-point Gauss-Legendre rule. The integrands of the
/// geodesic problem are analytic with their nearest singularities far from the real axis, so this gives
/// double precision.
/// </summary>
internal static class GaussLegendre
{
    private const int Order = 12;
    private const double MaxPiece = Math.PI / 8;

    private static readonly double[] Nodes = new double[Order];
    private static readonly double[] Weights = new double[Order];

    static GaussLegendre()
    {
        // Roots of the Legendre polynomial P_n by Newton's method, from the Chebyshev estimates.
        for (var i = 0; i < Order; i++)
        {
            var x = Math.Cos(Math.PI * (i + 0.75) / (Order + 0.5));
            double dp = 0;
            for (var iteration = 0; iteration < 100; iteration++)
            {
                double p0 = 1, p1 = x;
                for (var k = 2; k <= Order; k++)
                {
                    var p2 = ((2 * k - 1) * x * p1 - (k - 1) * p0) / k;
                    p0 = p1;
                    p1 = p2;
                }

                dp = Order * (x * p1 - p0) / (x * x - 1);
                var dx = p1 / dp;
                x -= dx;
                if (Math.Abs(dx) < 1e-16)
                {
                    break;
                }
            }

            Nodes[i] = x;
            Weights[i] = 2 / ((1 - x * x) * dp * dp);
        }
    }

    public static double Integrate(Func<double, double> f, double from, double to)
    {
        var length = to - from;
        if (length == 0)
        {
            return 0;
        }

        var pieces = Math.Max(1, (int)Math.Ceiling(Math.Abs(length) / MaxPiece));
        var h = length / pieces;
        double sum = 0;
        for (var piece = 0; piece < pieces; piece++)
        {
            var mid = from + (piece + 0.5) * h;
            double pieceSum = 0;
            for (var i = 0; i < Order; i++)
            {
                pieceSum += Weights[i] * f(mid + 0.5 * h * Nodes[i]);
            }

            sum += 0.5 * h * pieceSum;
        }

        return sum;
    }
}
