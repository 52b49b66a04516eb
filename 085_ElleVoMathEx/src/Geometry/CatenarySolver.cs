/*
 * Fits the three Catenary parameters (a, x0, y0) to paired samples by Gauss-Newton iteration. Each
 * pass evaluates the residual and the partials at every point and solves the normal equations for
 * a correction. It then adds that correction to the parameters. Iteration stops after
 * maxIterations passes or once the L1 norm of the correction falls below diffThreshold. No
 * convergence flag is returned.
 */
using System;
using ElleVo.Common;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;

namespace ElleVo.MathEx.Geometry
{
    public static class CatenarySolver
    {
		public static Catenary Solve(double[] x, double[] y, int maxIterations = 20, double diffThreshold = 1e-6, double startA = 1, double startX0 = 0, double startY0 = 0)
		{
			if (x.Length != y.Length) throw new ArgumentException("Require matching data lengths");
			// There are three unknowns, so fewer than three points leave the 3×3 normal matrix
			// singular.
			if (x.Length < 3) throw new ArgumentException("Require at least 3 data points");

			// set up calc
			var n = x.Length;
			var misfit = new double[n];

			// inital parameter guesses
			var a = startA;
			var x_0 = startX0;
			var y_0 = startY0;

			// iterate to table fit
			var diff = double.MaxValue;
			var iteration = 0;
			// ReSharper disable InlineOutVariableDeclaration
			var dA = DenseMatrix.Create(n, 3, 0.0);
			// ReSharper restore InlineOutVariableDeclaration
			while (KeepGoing(iteration, maxIterations, diff, diffThreshold))
			{
				for (int i = 0; i < n; i++)
				{
					// The residual is observed minus model, so the solved step g is added, not
					// subtracted.
					misfit[i] = y[i] - Catenary.Y(y_0, x_0, a, x[i]);

					// partials: a, x_0, y_0
					dA[i, 0] = Catenary.dya(x_0, a, x[i]);
					dA[i, 1] = Catenary.dyX0(x_0, a, x[i]);
					dA[i, 2] = Catenary.dyY0();
				}

				// reduce to normal equations
				var g =
					(dA.Transpose() * dA)
						.Inverse() *
						dA.Transpose() *
						DenseVector.OfArray(misfit);

				// new loop params
				diff = g.L1Norm();
				// The step that met the threshold is still applied below.
				iteration++;

				// iterate solution
				a += g[0];
				x_0 += g[1];
				y_0 += g[2];
			}
			
			// The constructor takes (x0, y0, a), so the order here matches it.
			return new Catenary(x_0, y_0, a);
        }

        private static bool KeepGoing(int iteration, int maxIterations, double diff, double threshold)
        {
            return !ShouldStop(iteration, maxIterations, diff, threshold);
        }

        private static bool ShouldStop(int iteration, int maxIterations, double diff, double threshold)
        {
            // If maxIterations ≤ 0, no pass runs and the start guesses are returned. Otherwise
            // diff starts at MaxValue, which forces at least one pass.
            if (iteration >= maxIterations)
            {
                return true;
            }

            if (diff < threshold)
            {
                return true;
            }

            return false;
        }
    }
}
