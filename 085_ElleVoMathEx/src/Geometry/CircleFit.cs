/*
 * Pairs a fitted Circle with its fit statistics, and checks whether the fit matches an expected
 * radius.
 */
using System;

namespace ElleVo.MathEx.Geometry
{
	public class CircleFit
	{
		public CircleFit(Circle circle, CircleFitResults results)
		{
			Circle = circle;
			Results = results;
		}

		public Circle Circle { get; }
		public CircleFitResults Results { get; }

		public bool IsAcceptable(double radius, double deltaRadiusThreshold, double radiusSigmaTreshold)
		{
			// Both tests must hold. For example, radius 1.02 against 1.0 with delta 0.05 passes,
			// provided StdDevR is also within its limit. A NaN StdDevR always fails.
			return Math.Abs(Circle.Radius - radius) <= deltaRadiusThreshold && Results.StdDevR <= radiusSigmaTreshold;
		}

		public override string ToString()
		{
			return $"{Circle} : {Results}";
		}
	}
}
