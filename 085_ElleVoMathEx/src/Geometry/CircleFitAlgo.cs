using System;
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;

namespace ElleVo.MathEx.Geometry
{
	public static class CircleFitAlgo
	{
		private static readonly MatrixBuilder<double> Matrix = Matrix<double>.Build;

		/// <summary>
		/// Points are read through the accessor delegates. The means are fixed in the constructor,
		/// so later list changes do not update MeanX or MeanY.
		/// </summary>
		public class Data<T>
		{
			private readonly Func<T, double> xValue;

			private readonly Func<T, double> yValue;

			public Data(IList<T> points, Func<T, double> xValue, Func<T, double> yValue)
			{
				Points = points;
				this.xValue = xValue;
				this.yValue = yValue;

				var xmean = 0.0;
				var ymean = 0.0;

				foreach (var item in points)
				{
					xmean += xValue(item);
					ymean += yValue(item);
				}

				// An empty list gives NaN means (0/0).
				MeanX = xmean/points.Count;
				MeanY = ymean/points.Count;
			}

			/// <summary>
			/// All-zero weights give NaN means. StdX and StdY stay 0 unless calcStd is true.
			/// </summary>
			public Data(IList<T> points, Func<T, double> xValue, Func<T, double> yValue, Func<T, ushort> weightValue, bool calcStd = false)
			{
				Points = points;
				this.xValue = xValue;
				this.yValue = yValue;

				var sumWeightedX = 0.0;
				var sumWeightedY = 0.0;
				var totalWeight = 0.0;

				// calc mean
				foreach (var item in points)
				{
					var pointWeight = weightValue(item);
					sumWeightedX += xValue(item)*pointWeight;
					sumWeightedY += yValue(item)*pointWeight;
					totalWeight += pointWeight;
				}

				MeanX = sumWeightedX/totalWeight;
				MeanY = sumWeightedY/totalWeight;

				// calc weighted stdDev
				if (calcStd)
				{
					// https://en.wikipedia.org/wiki/Weighted_arithmetic_mean
					// - Note, weights are not normalized and sum of the weights = weight sum,
					// not N.
					sumWeightedX = 0;
					sumWeightedY = 0;
					foreach (var item in points)
					{
						var pointWeight = weightValue(item);
						sumWeightedX += Math.Pow(xValue(item) - MeanX, 2)*pointWeight;
						sumWeightedY += Math.Pow(yValue(item) - MeanY, 2)*pointWeight;
					}

					var n = (double) points.Count;
					// m = (n - 1) / n * total weight. Example: n = 4 with weights summing to 8
					// gives m = 6. A single point gives m = 0.
					var m = (n - 1)*totalWeight/n;
					StdX = Math.Sqrt(sumWeightedX/m);
					StdY = Math.Sqrt(sumWeightedY/m);
				}
			}

			public IList<T> Points { get; }
			public double MeanX { get; }
			public double MeanY { get; }
			public double StdX { get; }
			public double StdY { get; }

			public double XValue(int idx)
			{
				return xValue(Points[idx]);
			}

			public double YValue(int idx)
			{
				return yValue(Points[idx]);
			}
		}

		private static double Sqr(double value)
		{
			return value*value;
		}

		private static double Sigma<T>(Data<T> data, Circle circle)
		{
			return Sigma(data, circle.CenterX, circle.CenterY);
		}

		/// <summary>
		/// Population RMS of the point distances about their mean distance from (xc, yc). No radius
		/// enters it.
		/// </summary>
		private static double Sigma<T>(Data<T> data, double xc, double yc)
		{
			int i;
			var count = data.Points.Count;
			var sigma = 0.0;
			var radii = new double[count];
			var dr_dr = 0.0;

			// direct calc of distances to center of circle is more accurate
			if (Math.Abs(xc) < 10 && Math.Abs(yc) < 10)
			{
				for (i = 0; i < count; i++)
				{
					var dx = data.XValue(i) - xc;
					var dy = data.YValue(i) - yc;
					radii[i] = Math.Sqrt(dx*dx + dy*dy);
					sigma += radii[i];
				}

				var meanR = sigma/count;

				sigma = 0;
				for (i = 0; i < count; i++)
				{
					sigma += Sqr(radii[i] - meanR);
				}

				dr_dr = sigma/count;
			}
			else // use Taubin's formula
			{
				//using Delta Method
				var temp = xc - data.MeanX;
				var temp2 = yc - data.MeanY;
				// Undefined when the centre equals the data mean, because this distance is then
				// zero.
				var temp3 = 1/Math.Sqrt(temp*temp + temp2*temp2);
				var cost = temp2*temp3;
				var sint = temp*temp3;

				var z1 = 0.0;
				var z3 = 0.0;
				for (i = 0; i < count; i++)
				{
					var wx = data.XValue(i) - data.MeanX;
					var wy = data.YValue(i) - data.MeanY;
					var zi = wx*wx + wy*wy;
					var ui = wx*sint + wy*cost;
					var vi = temp3*zi - 2*ui;
					var alpha_i = vi/(1 + Math.Sqrt(1 + temp3*vi));
					z1 += (zi + ui*alpha_i)/(2 + temp3*alpha_i);
					z3 += zi;
				}

				z1 /= count;
				z3 /= count;

				// calc dr_dr
				dr_dr = z3 - z1*(2 + temp3*temp3*z1);
			}

			return Math.Sqrt(dr_dr);
		}

		/// <summary>
		/// Algebraic (hyper) circle fit.
		/// Returns centre xc, yc and radius of the best fit circle.
		/// </summary>
		/// <typeparam name="T">Type of point</typeparam>
		/// <param name="data">points to fit. Requires at least three unique points |x|y|</param>
		/// <returns>Circle ctr xc, yc and radius</returns>
		public static CircleFit HyperFit<T>(Data<T> data)
		{
			// ReSharper disable InconsistentNaming
			//breaking rule in this routine for easier readability
			int i, iter;
			// Centred moments give a quartic whose root, found by Newton from 0, fixes the circle.
			// Needs at least three points not on one line. StdDevX and StdDevY are NaN, and
			// StdDevR holds Sigma, the spread of point distances.
			var IterMax = 99;
			var Mxy = 0.0;
			var Mxx = 0.0;
			var Myy = 0.0;
			var Mxz = 0.0;
			var Myz = 0.0;
			var Mzz = 0.0;

			//computing moments
			for (i = 0; i < data.Points.Count; i++)
			{
				// Centring on the mean keeps the moments small for large coordinates.
				var Xi = data.XValue(i) - data.MeanX; //centered
				var Yi = data.YValue(i) - data.MeanY; //centered
				var Zi = Xi*Xi + Yi*Yi;
				Mxy = Mxy + Xi*Yi;
				Mxx = Mxx + Xi*Xi;
				Myy = Myy + Yi*Yi;
				Mxz = Mxz + Xi*Zi;
				Myz = Myz + Yi*Zi;
				Mzz = Mzz + Zi*Zi;
			}

			Mxx = Mxx/data.Points.Count;
			Myy = Myy/data.Points.Count;
			Mxy = Mxy/data.Points.Count;
			Mxz = Mxz/data.Points.Count;
			Myz = Myz/data.Points.Count;
			Mzz = Mzz/data.Points.Count;

			//computing coefficients of characteristic polynomial
			var Mz = Mxx + Myy;
			var Cov_xy = Mxx*Myy - Mxy*Mxy;
			var Var_z = Mzz - Mz*Mz;
			var A2 = 4*Cov_xy - 3*Mz*Mz - Mzz;
			var A1 = Var_z*Mz + 4*Cov_xy*Mz - Mxz*Mxz - Myz*Myz;
			var A0 = Mxz*(Mxz*Myy - Myz*Mxy) + Myz*(Myz*Mxx - Mxz*Mxy) - Var_z*Cov_xy;
			// P(x) = A0 + A1 x + A2 x^2 + 4 x^4. A22 is 2 * A2, used in the derivative A1 + 2 A2 x
			// + 16 x^3.
			var A22 = A2 + A2;

			//Newton's method starting at x = 0
			var x = 0.0;
			var Y = A0;
			for (iter = 0; iter < IterMax; iter++) //usually coverges in < 10 for double precision, so 99 is overkill
			{
				var Dy = A1 + x*(A22 + 16*x*x);
				var xnew = x - Y/Dy;
				// Stops on a stalled or infinite step, or once |P| stops decreasing. x keeps its
				// last improving value.
				if (xnew == x || double.IsInfinity(xnew))
				{
					break;
				}

				var ynew = A0 + xnew*(A1 + xnew*(A2 + 4*xnew*xnew));
				if (Math.Abs(ynew) >= Math.Abs(Y))
				{
					break;
				}

				x = xnew;
				Y = ynew;
			}

			//computing parameters of the fitting circle
			var DET = x*x - x*Mz + Cov_xy;
			var Xcenter = (Mxz*(Myy - x) - Myz*Mxy)/DET/2;
			var Ycenter = (Myz*(Mxx - x) - Mxz*Mxy)/DET/2;

			//computing final values - this is the Hyper Fit
			var Rad = Math.Sqrt(Xcenter*Xcenter + Ycenter*Ycenter + Mz - x - x);
			Xcenter = Xcenter + data.MeanX; //uncentering point
			Ycenter = Ycenter + data.MeanY;
			var fit = new Circle(Xcenter, Ycenter, Rad);
			return new CircleFit(fit, new CircleFitResults(iter, double.NaN, double.NaN, Sigma(data, fit)));
			// ReSharper restore InconsistentNaming
		}

		/// <summary>
		/// If LevenbergMarquardFit succeeds result is returned, otherwise you get null.
		/// Levenberg-Marquard circle fitting.
		/// </summary>
		/// <typeparam name="T">Type of point</typeparam>
		/// <param name="data">points to fit</param>
		/// <param name="initial_guess">Guess circle to fit to</param>
		/// <param name="initial_lambda">Initial damping factor</param>
		/// <param name="factor_up">Up Factor</param>
		/// <param name="factor_down">Down Factor</param>
		/// <param name="limit">Limit of the fit</param>
		/// <param name="epsilon">Epsilon value - i.e. how close to the datum can you fit before we state it achieves the minimum</param>
		/// <param name="max_iterations">Maximum number of times we will iterate</param>
		/// <returns>Circle fit or null</returns>
		public static CircleFit LevenbergMarquardFit<T>(Data<T> data, Circle initial_guess, double initial_lambda = 1.0, double factor_up = 10.0, double factor_down = 0.04, double limit = 1.0e+06, double epsilon = 3.0e-08, int max_iterations = 100)
		{
			// Returns a fit on convergence and also when the centre leaves the ±limit box. Null
			// comes only when max_iterations runs out. Results carry the current sigma0, with NaN
			// for X and Y.
			var xMSB = initial_guess.CenterX;
			var yMSB = initial_guess.CenterY;
			var rMSB = initial_guess.Radius;
			var sigma0 = Sigma(data, xMSB, yMSB);

			var lambda = initial_lambda;
			var returncode = 0;
			var k1 = 0;
			// k1 is shared by every inner loop, so max_iterations also caps the total number of
			// damped trial steps.
			var k2 = data.Points.Count;

			// outer loop, stops when successive improvement doesn't exceed epsilon, or iterated max_iterations times
			for (returncode = 1; returncode <= max_iterations && k1 < max_iterations; returncode++)
			{
				// usual decomposition of vectors
				double meanCos = 0.0, meanSin = 0.0, meanCos2 = 0.0, meanSin2 = 0.0, meanCosSin = 0.0, meanDist = 0.0;
				for (var j = 0; j < k2; j++)
				{
					// direction and distance from the current centre to the point
					var dx = data.XValue(j) - xMSB;
					var dy = data.YValue(j) - yMSB;
					var dist = Math.Sqrt(dx*dx + dy*dy);
					var cos = dx/dist;
					var sin = dy/dist;
					meanCos = meanCos + cos;
					meanSin = meanSin + sin;
					meanCos2 = meanCos2 + cos*cos;
					meanSin2 = meanSin2 + sin*sin;
					meanCosSin = meanCosSin + cos*sin;
					meanDist = meanDist + dist;
				}

				meanCos = meanCos/k2;
				meanSin = meanSin/k2;
				meanCos2 = meanCos2/k2;
				meanSin2 = meanSin2/k2;
				meanCosSin = meanCosSin/k2;
				meanDist = meanDist/k2;

				// g-vector
				var gx = xMSB + rMSB*meanCos - data.MeanX;
				var gy = yMSB + rMSB*meanSin - data.MeanY;
				// gr is the current radius minus the mean point distance.
				var gr = rMSB - meanDist;

				// inner loop, seaches for optimal Levenberg-Marquard step
				for (; k1 < max_iterations; k1++)
				{
					// Cholesky decomposition of the normal matrix
					var l11 = Math.Sqrt(meanCos2 + lambda);
					var l21 = meanCosSin/l11;
					var l31 = meanCos/l11;
					var l22 = Math.Sqrt(meanSin2 + lambda - l21*l21);
					var l32 = (meanSin - l21*l31)/l22;
					var l33 = Math.Sqrt(1.0 + lambda - l31*l31 - l32*l32);

					// solve for the step
					var w1 = gx/l11;
					var w2 = (gy - l21*w1)/l22;
					var deltaR = (gr - l31*w1 - l32*w2)/l33/l33;
					var deltaY = (w2 - l32*deltaR)/l22;
					var deltaX = (w1 - l21*deltaY - l31*deltaR)/l11;
					// Converged when the step, relative to 1 + r, is below epsilon. The estimate
					// from before this step is returned.
					if ((Math.Abs(deltaR) + Math.Abs(deltaX) + Math.Abs(deltaY))/(1.0 + rMSB) < epsilon)
					{
						return new CircleFit(new Circle(xMSB, yMSB, rMSB), new CircleFitResults(returncode + k1, double.NaN, double.NaN, sigma0));
					}

					xMSB -= deltaX;
					yMSB -= deltaY;
					if (Math.Abs(xMSB) > limit || Math.Abs(yMSB) > limit)
					{
						return new CircleFit(new Circle(xMSB, yMSB, rMSB), new CircleFitResults(returncode + k1, double.NaN, double.NaN, sigma0));
					}

					rMSB -= deltaR;
					// A non-positive radius is not evaluated. Damping rises and the step is
					// retried.
					if (rMSB <= 0.0)
					{
						// too broad => tighten
						lambda = lambda*factor_up;
						continue;
					}

					// evaluate merit function
					var sigma1 = Sigma(data, xMSB, yMSB);
					if (sigma1 < sigma0)
					{
						// improvement => loosen, escape inner loop
						lambda = lambda*factor_down;
						break;
					}

					// degradation => tighten
					lambda = lambda*factor_up;
					sigma0 = sigma1;
				}
			}

			// Levenberg-Marquard failed to converge after max iterations
			return null;
		}

		/// <summary>
		/// A crude least-squares circle fit that should then be followed by LevenbergMarquardFit.
		/// The least-squares fit is based on: http://www.sciencedirect.com/science/article/pii/S1674775514000054
		/// </summary>
		/// <param name="data">Data points to fit</param>
		/// <param name="xc">Cylinder centre X</param>
		/// <param name="yc">Cylinder centre Y</param>
		/// <param name="radius">Cylinder radius estimate</param>
		/// <param name="stdDev">Small value used to control accounting to radius in Least Squares fit. </param>
		/// <param name="maxIterations">To stop iterations failing to converge </param>
		/// <returns>Best fit.</returns>
		public static CircleFit LeastSquaresFit<T>(Data<T> data, double xc, double yc, double radius, double stdDev, int maxIterations = 25)
		{
			// use Least Squares fit + radius
			var cPn = data.Points.Count;
			var size = 3;
			var rows = cPn*size;
			var x0 = xc;
			var y0 = yc;
			var r0 = radius;
			var r0Square = Sqr(r0);
			var fitMatrix = Matrix.Dense(rows, 1);
			Matrix<double> matrix;

			for (var idt = 0; idt < cPn; idt++)
			{
				// Point i's x and y sit at rows i*size and i*size+1.
				fitMatrix[idt*size, 0] = data.XValue(idt);
				fitMatrix[idt*size + 1, 0] = data.YValue(idt);
			}

			var ox = Sqr(stdDev);
			var iter = 0;
			do
			{
				var matrix1 = Matrix.Dense(size, size);
				var matrix2 = Matrix.Dense(size, 1);
				for (var idt = 0; idt < cPn; idt++)
				{
					var m11a = -2*(fitMatrix[idt*size, 0] - x0);
					var m12a = -2*(fitMatrix[idt*size + 1, 0] - y0);
					var m13a = -2*r0;
					var m21a = 2*(fitMatrix[idt*size, 0] - x0);
					var m22a = 2*(fitMatrix[idt*size + 1, 0] - y0);
					// A point at the current centre makes this weight infinite.
					var oz = 1/((m21a*m21a + m22a*m22a)*ox);
					matrix1[0, 0] = matrix1[0, 0] + m11a*m11a*oz;
					matrix1[0, 1] = matrix1[0, 1] + m11a*m12a*oz;
					matrix1[0, 2] = matrix1[0, 2] + m11a*m13a*oz;
					matrix1[1, 1] = matrix1[1, 1] + m12a*m12a*oz;
					matrix1[1, 2] = matrix1[1, 2] + m12a*m13a*oz;
					matrix1[2, 2] = matrix1[2, 2] + m13a*m13a*oz;
					var t = Sqr(fitMatrix[idt*size, 0] - x0) + Sqr(fitMatrix[idt*size + 1, 0] - y0) -
							r0Square;
					matrix2[0, 0] = matrix2[0, 0] + m11a*t*oz;
					matrix2[1, 0] = matrix2[1, 0] + m12a*t*oz;
					matrix2[2, 0] = matrix2[2, 0] + m13a*t*oz;
				}

				// Only the upper triangle is summed; mirroring it makes the normal matrix
				// symmetric.
				matrix1[1, 0] = matrix1[0, 1];
				matrix1[2, 0] = matrix1[0, 2];
				matrix1[2, 1] = matrix1[1, 2];
				// The inverse also serves as the covariance of x0, y0 and r for the reported
				// deviations.
				matrix = matrix1.Inverse();
				var matrix4 = -matrix*matrix2;
				x0 += matrix4[0, 0];
				y0 += matrix4[1, 0];
				r0 += matrix4[2, 0];
				r0Square = Sqr(r0);
				// Stops when every correction is below 0.0001 in data units. Otherwise the body
				// runs at most maxIterations + 1 times.
				if (matrix4.ForAll(i => Math.Abs(i) < 0.0001, Zeros.Include))
				{
					break;
				}
			} while (iter++ < maxIterations);

			var fit = new Circle(x0, y0, r0);
			// Abs stops Sqrt from giving NaN on a negative diagonal. CovarianceXY is the x0-y0
			// entry.
			var results = new CircleFitResults(iter, Math.Sqrt(Math.Abs(matrix[0, 0])), Math.Sqrt(Math.Abs(matrix[1, 1])), Math.Sqrt(Math.Abs(matrix[2, 2]))) {CovarianceXY = matrix[1, 0]};
			return new CircleFit(fit, results);
		}

		/// <summary>
		/// Crude least-squares fit with fixed radius
		/// </summary>
		/// <param name="data">Data points to fit</param>
		/// <param name="xc">Cylinder centre X</param>
		/// <param name="yc">Cylinder centre Y</param>
		/// <param name="radius">Cylinder radius</param>
		/// <param name="stdDev">Small value used to control accounting to radius</param>
		/// <param name="maxIterations">To stop iterations failing to converge </param>
		/// <returns>Circle fit</returns>
		public static CircleFit LeastSquaresFixedRadiusFit<T>(Data<T> data, double xc, double yc, double radius, double stdDev, int maxIterations = 25)
		{
			// Same scheme with r held at radius. Only the centre is solved, and StdDevR is
			// reported as 0.
			var dPointNumber = data.Points.Count;
			var varNumber = 2;
			var rows = dPointNumber*varNumber;
			var x0 = xc;
			var y0 = yc;
			var r0 = radius;
			var r0Square = Sqr(r0);
			var fitMatrix = Matrix.Dense(rows, 1);
			Matrix<double> matrix;

			for (var dp = 0; dp < dPointNumber; dp++)
			{
				fitMatrix[dp*2, 0] = data.XValue(dp);
				fitMatrix[dp*2 + 1, 0] = data.YValue(dp);
			}
			
			var ox = Sqr(stdDev);
			var iter = 0;
			do
			{
				var matrix1 = Matrix.Dense(varNumber, varNumber);
				var matrix2 = Matrix.Dense(varNumber, 1);
				for (var dp = 0; dp < dPointNumber; dp++)
				{
					var m11a = -2*(fitMatrix[dp*2, 0] - x0);
					var m12a = -2*(fitMatrix[dp*2 + 1, 0] - y0);
					var m21a = 2*(fitMatrix[dp*2, 0] - x0);
					var m22a = 2*(fitMatrix[dp*2 + 1, 0] - y0);
					var oz = 1/((m21a*m21a + m22a*m22a)*ox);
					matrix1[0, 0] = matrix1[0, 0] + m11a*m11a*oz;
					matrix1[0, 1] = matrix1[0, 1] + m11a*m12a*oz;
					matrix1[1, 1] = matrix1[1, 1] + m12a*m12a*oz;
					var t = Sqr(fitMatrix[dp*2, 0] - x0) + Sqr(fitMatrix[dp*2 + 1, 0] - y0) - r0Square;
					matrix2[0, 0] = matrix2[0, 0] + m11a*t*oz;
					matrix2[1, 0] = matrix2[1, 0] + m12a*t*oz;
				}

				matrix1[1, 0] = matrix1[0, 1];
				matrix = matrix1.Inverse();
				var matrix3 = -matrix*matrix2;
				x0 += matrix3[0, 0];
				y0 += matrix3[1, 0];
				if (matrix3.ForAll(i => Math.Abs(i) < 0.0001, Zeros.Include))
				{
					break;
				}
			} while (iter++ < maxIterations);

			var res = new CircleFitResults(iter, Math.Sqrt(Math.Abs(matrix[0, 0])), Math.Sqrt(Math.Abs(matrix[1, 1])), 0)
			{
				CovarianceXY = matrix[1, 0]
			};
			var fit = new Circle(x0, y0, r0);
			return new CircleFit(fit, res);
		}
	}
}
