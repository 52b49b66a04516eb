/*
 * Smooth fits, for every x, a weighted least-squares line through the span nearest points and
 * evaluates that line at x. Each neighbour's weight is its tricube distance weight times a
 * per-point robustness factor. After each pass except the last, the residuals against their median
 * set new bisquare robustness factors for the next pass. This gives robustnessIters extra passes
 * after the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.AdcpProfiler.Models.Processing
{
    /// <summary>
    /// LOESS smoothing: each point is replaced by a weighted straight-line fit through its nearest
    /// neighbours (bandwidth = the share of all points used), with tricube weights on distance;
    /// each robustness iteration then down-weights points with large residuals (bisquare).
    /// </summary>
    internal class LoessInterpolator
    {
        private readonly double bandwidth;
        private readonly int robustnessIters;

        public LoessInterpolator(double bandwidth, int robustnessIters)
        {
            // A bandwidth of 1 uses every point for each fit, and 0 or less would select no
            // neighbours.
            if (bandwidth <= 0 || bandwidth > 1)
                throw new ArgumentOutOfRangeException(nameof(bandwidth));
            if (robustnessIters < 0)
                throw new ArgumentOutOfRangeException(nameof(robustnessIters));
            this.bandwidth = bandwidth;
            this.robustnessIters = robustnessIters;
        }

        /// <summary>
        /// Returns the smoothed y for each x, in the order given.
        /// </summary>
        public double[] Smooth(IReadOnlyList<double> xval, IReadOnlyList<double> yval)
        {
            if (xval.Count != yval.Count)
                throw new ArgumentException("xval and yval must have the same length");

            int n = xval.Count;
            var result = new double[n];
            if (n == 0)
                return result;

            // The span is at least 2 and at most n: with n = 10 and bandwidth 0.25 it is ceil(2.5)
            // = 3. Take never returns more than n indices, so a single point still works.
            int span = Math.Max(2, Math.Min(n, (int)Math.Ceiling(bandwidth * n)));
            // All factors start at 1, so the first pass weights by distance alone.
            var robustness = Enumerable.Repeat(1.0, n).ToArray();

            for (int iter = 0; iter <= robustnessIters; iter++)
            {
                for (int i = 0; i < n; i++)
                {
                    var x = xval[i];
                    // Sorting every index by distance costs O(n log n) per point, so one pass is
                    // O(n² log n). Since OrderBy is stable, tied distances keep index order.
                    var neighbours = Enumerable.Range(0, n).OrderBy(j => Math.Abs(xval[j] - x)).Take(span).ToList();
                    var maxDistance = neighbours.Max(j => Math.Abs(xval[j] - x));

                    double sw = 0, sx = 0, sy = 0, sxx = 0, sxy = 0;
                    foreach (var j in neighbours)
                    {
                        // Distances are scaled so the farthest chosen neighbour has d = 1 and
                        // tricube weight 0. When all neighbours share this x, maxDistance is 0 and
                        // each one gets d = 0, which gives weight 1 times its robustness.
                        var d = maxDistance > 0 ? Math.Abs(xval[j] - x) / maxDistance : 0;
                        var w = Math.Pow(1 - d * d * d, 3) * robustness[j];
                        sw += w;
                        sx += w * xval[j];
                        sy += w * yval[j];
                        sxx += w * xval[j] * xval[j];
                        sxy += w * xval[j] * yval[j];
                    }

                    // sw is 0 when every neighbour with a nonzero tricube weight has robustness 0;
                    // the raw y is then kept for this point.
                    if (sw <= 0)
                    {
                        result[i] = yval[i];
                        continue;
                    }

                    var meanX = sx / sw;
                    var meanY = sy / sw;
                    var varX = sxx / sw - meanX * meanX;
                    // Without x spread among the weighted neighbours, the slope is set to 0 and
                    // the result is the weighted mean of y.
                    var beta = Math.Abs(varX) > 1e-12 ? (sxy / sw - meanX * meanY) / varX : 0;
                    result[i] = meanY + beta * (x - meanX);
                }

                // The last pass skips the robustness update, so robustnessIters = 0 gives a single
                // pass.
                if (iter == robustnessIters)
                    break;

                var residuals = Enumerable.Range(0, n).Select(i => Math.Abs(yval[i] - result[i])).ToArray();
                var sorted = residuals.OrderBy(r => r).ToArray();
                // For even n, sorted[n / 2] is the upper of the two middle values: residuals 0.1,
                // 0.2, 0.4 and 0.8 give 0.4.
                var median = sorted[n / 2];
                // A zero median means at least half the points are fitted exactly, and u below
                // would divide by zero, so the current result is returned.
                if (median == 0)
                    break;
                for (int i = 0; i < n; i++)
                {
                    // A residual of six medians or more gets weight 0. With a median of 0.5, a
                    // residual of 1.5 gives u = 0.5 and weight (1 − 0.25)² = 0.5625, while a
                    // residual of 3.0 or more gives 0.
                    var u = residuals[i] / (6 * median);
                    robustness[i] = u >= 1 ? 0 : Math.Pow(1 - u * u, 2);
                }
            }

            return result;
        }
    }
}
