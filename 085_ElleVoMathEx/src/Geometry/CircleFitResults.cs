/*
 * Holds the iteration count, the standard deviations of the centre and radius, and the centre
 * covariance from a circle fit. CovarianceXY stays 0 unless a caller sets it.
 */
using ElleVo.Common;
using ElleVo.Common.Units;

namespace ElleVo.MathEx.Geometry
{
	public class CircleFitResults
	{
		public CircleFitResults(double iterations, double stdDevX, double stdDevY, double stdDevR)
		{
			Iterations = iterations;
			StdDevX = stdDevX;
			StdDevY = stdDevY;
			StdDevR = stdDevR;
		}

		public double Iterations { get; set; }
		public double StdDevX { get; set; }
		public double StdDevY { get; set; }
		public double StdDevR { get; set; }
		public double CovarianceXY { get; set; }

		/// <summary>
		/// The ellipse is rebuilt on every read, treating the deviations as metres and the
		/// covariance as square metres. ToString reads it too.
		/// </summary>
		public ErrorEllipse ErrorEllipse => ErrorEllipse.Calculate(Length.FromMetres(StdDevX), Length.FromMetres(StdDevY), Area.FromSquareMetres(CovarianceXY));

		public override string ToString()
		{
			return $"({StdDevX:N5},{StdDevY:N5}) | {StdDevR:N5} {Iterations} a-axis {ErrorEllipse.SemiMajorAxis.Value}";
		}
	}
}
