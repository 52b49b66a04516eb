/*
 * Estimates a value at any geographic point from values known at scattered stations, using either
 * radial basis functions or inverse-distance (Shephard) weighting. Both interpolators share a base
 * that turns stations into locations and measures distances through caller-supplied functions. The
 * radial-basis version does all of its heavy work once in the constructor, solving for one weight
 * per station, so each later Interpolate call is a single weighted sum over the stations. The
 * Shephard version stores the stations and weighs them afresh on each query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.MatPack;
using ElleVo.Common.Units;

namespace ElleVo.Common
{
	/// <summary>
	/// Holds the caller's location and distance functions; subclasses measure every range through
	/// them, so units and geometry depend entirely on what is passed in.
	/// </summary>
	public abstract class Base2DInterpolator<T>
	{
		protected readonly Func<T, Geographic2D> locationFunc;
		protected readonly Func<Geographic2D, Geographic2D, Length> rangeFunc;

		protected Base2DInterpolator(Func<T, Geographic2D> locationFunc, Func<Geographic2D, Geographic2D, Length> rangeFunc)
		{
			this.locationFunc = locationFunc;
			this.rangeFunc = rangeFunc;
		}

		protected Length RangeBetweenStations(T station1, T station2)
		{
			return rangeFunc(locationFunc(station1), locationFunc(station2));
		}

		protected Length RangeFromStationToQuery(T station, Geographic2D queryLocation)
		{
			return rangeFunc(locationFunc(station), queryLocation);
		}

		public abstract double Interpolate(Geographic2D location);
	}

	public class InterpolateRbf<T> : Base2DInterpolator<T>
	{
		private readonly Func<Length, Length, double> basis;
		private readonly List<Tuple<T, double>> valuesWithWeight;
		private readonly Length scaleFactor;
		private readonly bool normalize;
		private readonly int count;

		/// <summary>
		/// Builds an n×n matrix of basis values between every pair of stations and solves it
		/// against the station values, giving one weight per station.
		/// </summary>
		public InterpolateRbf(Func<T, double> valueFunc, Func<T, Geographic2D> locationFunc, Func<Geographic2D, Geographic2D, Length> rangeFunc,
							IList<T> values, RadialBasisFunction basisType, Length scaleFactor, bool normalize) : base(locationFunc, rangeFunc)
		{
			count = values.Count();
			this.scaleFactor = scaleFactor;
			this.normalize = normalize;

			switch (basisType) {
				case RadialBasisFunction.Gaussian:
					basis = GaussianBasis;
					break;
				case RadialBasisFunction.MultiQuadric:
					basis = MultiQuadricBasis;
					break;
				case RadialBasisFunction.InverseMultiQuadric:
					basis = InverseMultiQuadricBasis;
					break;
				case RadialBasisFunction.ThinPlateSpline:
					basis = ThinPlateSplineRadialBasis;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			var m = new Matrix(count, count);
			var v = new Matrix(count, 1);

			for (var i = 0; i < count; i++) {
				var sum = 0.0;

				for (var j = 0; j < count; j++) {
					var range = RangeBetweenStations(values[i], values[j]);

					// The diagonal uses a range of zero, so the Gaussian gives 1, the multiquadric
					// gives the scale factor in metres, and the thin-plate spline gives 0.
					m[i, j] = basis(range, scaleFactor);
					sum += m[i, j];
				}

				var value = valueFunc(values[i]);
				// With normalize on, row i's right-hand side is the value times that row's basis
				// sum, so querying exactly at station i yields sum = value × rowsum and
				// normalizeAcc = rowsum, returning the station's value.
				v[i, 0] = normalize ? value * sum : value;
			}

			// Matrix size grows as count², so cost rises quickly with the number of stations.
			var weights = m.Solve(v);

			valuesWithWeight = new List<Tuple<T, double>>();
			for (var i = 0; i < count; i++) {
				valuesWithWeight.Add(Tuple.Create(values[i], weights[i, 0]));
			}
		}

		public override double Interpolate(Geographic2D location)
		{
			var sum = 0.0;
			var normalizeAcc = 0.0;

			for (var i = 0; i < count; i++) {
				var range = RangeFromStationToQuery(valuesWithWeight[i].Item1, location);
				var basisValue = basis(range, scaleFactor);
				sum += valuesWithWeight[i].Item2 * basisValue;
				normalizeAcc += basisValue;
			}

			// Dividing by the summed basis values undoes the row-sum scaling applied to the
			// right-hand side in the constructor.
			return normalize ? sum / normalizeAcc : sum;
		}

		public static double MultiQuadricBasis(Length radius, Length referenceRadius)
		{
			return Math.Sqrt(Math.Pow(radius.Metres, 2) + Math.Pow(referenceRadius.Metres, 2));
		}

		public static double InverseMultiQuadricBasis(Length radius, Length referenceRadius)
		{
			return 1.0 / MultiQuadricBasis(radius, referenceRadius);
		}

		public static double GaussianBasis(Length radius, Length referenceRadius)
		{
			// Example: a radius equal to the reference radius gives exp(-0.5) ≈ 0.607.
			return Math.Exp(-0.5 * Math.Pow(radius.Metres, 2) / Math.Pow(referenceRadius.Metres, 2));
		}

		public static double ThinPlateSplineRadialBasis(Length radius, Length referenceRadius)
		{
			// Returns early because log(0) would give negative infinity and 0 × -∞ gives NaN.
			if (radius.Metres == 0) {
				return 0.0;
			}

			return Math.Pow(radius.Metres, 2) * Math.Log(radius.Metres / referenceRadius.Metres);
		}
	}

	public class ShephardInterpolator<T> : Base2DInterpolator<T>
	{
		private readonly IList<T> values;
		private readonly int power;
		private readonly Length searchRadius;
		private readonly Func<T, double> valueFunc;

		public ShephardInterpolator(Func<T, double> valueFunc, Func<T, Geographic2D> locationFunc,
									Func<Geographic2D, Geographic2D, Length> rangeFunc, IList<T> values,
									Length searchRadius, int power) : base(locationFunc, rangeFunc)
		{
			this.values = values;
			this.valueFunc = valueFunc;
			this.power = power;
			this.searchRadius = searchRadius;
		}

		/// <summary>
		/// Example: a 10 m range with power 2 gives 10⁻² = 0.01.
		/// </summary>
		public static double ShephardBasis(Length radius, int power)
		{
			return Math.Pow(radius.Metres, -power);
		}

		public override double Interpolate(Geographic2D location)
		{
			var sum = 0.0;
			var normalizeAcc = 0.0;

			foreach (var value in values) {
				var range = rangeFunc(location, locationFunc(value));

				// Stations beyond the search radius contribute nothing.
				if (range > searchRadius) {
					continue;
				}

				// An exact hit with a positive power would give an infinite weight, so that
				// station's value is returned directly.
				if (range.Metres == 0 && power > 0) {
					return valueFunc(value);
				}

				var weight = ShephardBasis(range, power);
				sum += weight * valueFunc(value);
				normalizeAcc += weight;
			}

			// If no station lies within the search radius, both sums stay 0 and the result is NaN.
			return sum / normalizeAcc;
		}
	}
}
