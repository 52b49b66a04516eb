/*
 * Evaluates a catenary-like curve and its partial derivatives with respect to a, x0 and y0, so
 * that a least-squares solver can build a Jacobian. The curve is y0 plus the first two series
 * terms of a·cosh((x−x0)/a) − a.
 */
using System;

namespace ElleVo.MathEx.Geometry
{
	/// <summary>
	/// Partial derivatives for the catenary equation.
	/// </summary>
	public class Catenary
	{
		public Catenary(double x0, double y0, double a)
		{
			X0 = x0;
			Y0 = y0;
			A = a;
		}

		public double A { get; set; }
		public double X0 { get; set; }
		public double Y0 { get; set; }

		public double Y(double x)
		{
			return Y(Y0, X0, A, x);
		}

		/// <summary>
		/// Argument order is (y_0, x_0, a, x), unlike the constructor's (x0, y0, a). For example,
		/// a=2 and x−x0=2 give y0 + 16/192 + 4/4 ≈ y0 + 1.0833. a=0 divides by zero.
		/// </summary>
		public static double Y(double y_0, double x_0, double a, double x)
		{
			var x_minus_x0 = x - x_0;
			var xDX2 = x_minus_x0*x_minus_x0;
			var xDX4 = Math.Pow(x_minus_x0, 4);
			var a3 = Math.Pow(a, 3);
			return y_0 + (xDX4/(24*a3)) + (xDX2/(2*a));
		}

		/// <summary>
		/// This is the derivative of Y with respect to a, taken term by term: −3u⁴/(24a⁴) −
		/// u²/(2a²).
		/// </summary>
		public static double dya(double x_0, double a, double x)
		{
			var x_minus_x0 = x - x_0;
			var xDX2 = x_minus_x0*x_minus_x0;
			var xDX4 = Math.Pow(x_minus_x0, 4);
			var a2 = a*a;
			var a4 = Math.Pow(a, 4);
			return -xDX4/(8*a4) - xDX2/(2*a2);
		}

		public static double dyY0()
		{
			return 1;
		}

		/// <summary>
		/// This is the derivative of Y with respect to x0, where u = x − x0. It is the negation of
		/// dY/dx.
		/// </summary>
		public static double dyX0(double x0, double a, double x)
		{
			var xDX0 = x - x0;
			var xDX3 = xDX0*xDX0*xDX0;
			var a3 = a*a*a;
			return -xDX0/a - xDX3/(6*a3);
		}
	}
}
