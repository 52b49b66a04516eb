/*
 * Implements the ellipsoidal Transverse Mercator using fourth-order series in the third flattening
 * n, and also gives estimates of meridian convergence and point scale factor. The parameters live
 * in five properties that are kept in step with a five-entry ParameterList. The int constructor
 * fills defaults and then builds the list, the other constructors read the list into the
 * properties, and GetEpsgParamValues exports the properties as EPSG parameter records. Forward
 * goes from latitude to conformal latitude to spherical coordinates, applies the series correction
 * and scales to grid offsets. Reverse walks the chain back, iterating for latitude, and both
 * directions must share the same origin-arc and radius terms to round-trip.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Geodetics.Conversions
{
	public class TransverseMercator : MapProjection
	{
		private const double deg2rad = Math.PI / 180.0;
		private const double rad2deg = 180.0 / Math.PI;

		/// <summary>
		/// Builds a standalone projection with defaults: origin latitude 0, central meridian −87°,
		/// k0 0.9996 and false easting 500000 m. coordOpCode only seeds the parameter codes, and
		/// the list must exist before UpdateParametersFromProperties clears and refills it.
		/// </summary>
		public TransverseMercator(int coordOpCode)
		{
			coord_op_method_code = 9807;
			coord_op_method_name = "User Transverse Mercator";

			ParameterList = new List<Parameter>();

			OriginLat = new Latitude(0.0);
			CentralMeridian = new Longitude(-87.0);
			ScaleFactor = Scale.FromUnity(0.9996);
			FalseEasting = Length.FromMetres(500000.0);
			FalseNorthing = Length.FromMetres(0.0);

			UoM = LengthUnits.GetUnit(FalseEasting.Units);
			UpdateParametersFromProperties(coordOpCode);
		}

		/// <summary>
		/// The properties come from the base's ParameterList, which must hold the five parameters
		/// in the order UpdatePropertiesFromParameters reads them.
		/// </summary>
		public TransverseMercator(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
			: base(epsgCoordOpMethod, coordOperation)
		{
			UpdatePropertiesFromParameters();
		}

		/// <summary>
		/// Same as the previous constructor, except that the method is taken from the operation
		/// itself.
		/// </summary>
		public TransverseMercator(CoordinateOperation coordOperation)
			: base(coordOperation.CoordOpMethod, coordOperation)
		{
			UpdatePropertiesFromParameters();
		}

		/// <summary>
		/// Reads positions 0–4 as origin latitude, central meridian, scale factor, false easting
		/// and false northing, converting each from its EPSG unit code; output units then follow
		/// the false easting.
		/// </summary>
		private void UpdatePropertiesFromParameters()
		{
			OriginLat = Latitude.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
			CentralMeridian = Longitude.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
			ScaleFactor = Scale.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);
			FalseEasting = Length.FromEpsgUom(ParameterList[3].parameter_value.Value, ParameterList[3].uom_code.Value);
			FalseNorthing = Length.FromEpsgUom(ParameterList[4].parameter_value.Value, ParameterList[4].uom_code.Value);

			UoM = LengthUnits.GetUnit(FalseEasting.Units);
		}

		/// <summary>
		/// Rebuilds ParameterList from the properties in the order UpdatePropertiesFromParameters
		/// reads. Parameter codes run from coordOpCode to coordOpCode+4, so coordOpCode 5000 yields
		/// 5000–5004. Angles are stored as decimal degrees under unit code 9102, the scale as
		/// unity, and lengths with their own unit's EPSG code.
		/// </summary>
		public override void UpdateParametersFromProperties(int coordOpCode)
		{
			ParameterList.Clear();
			ParameterList.Add(new Parameter(coordOpCode, coord_op_method_code, coordOpCode, OriginLat.DecimalDegrees, 9102, "Latitude of natural origin", 1, "No"));
			ParameterList.Add(new Parameter(coordOpCode + 1, coord_op_method_code, coordOpCode, CentralMeridian.DecimalDegrees, 9102, "Longitude of natural origin", 2, "No"));
			ParameterList.Add(new Parameter(coordOpCode + 2, coord_op_method_code, coordOpCode, ScaleFactor.ToUnity().Value, ScaleUnits.EpsgUomUnity, "Scale factor at natural origin", 3, "No"));
			ParameterList.Add(new Parameter(coordOpCode + 3, coord_op_method_code, coordOpCode, FalseEasting.Value, LengthUnits.GetUnit(FalseEasting.Units).EpsgCode.Value, "False easting", 4, "No"));
			ParameterList.Add(new Parameter(coordOpCode + 4, coord_op_method_code, coordOpCode, FalseNorthing.Value, LengthUnits.GetUnit(FalseNorthing.Units).EpsgCode.Value, "False northing", 5, "No"));
		}

		/// <summary>
		/// Exports the same five values as ParameterList, but as EPSG records keyed by
		/// ParameterCodeConstants rather than by coordOpCode offsets.
		/// </summary>
		public override IEnumerable<epsg_coordoperationparamvalue> GetEpsgParamValues(int coordOpCode)
		{
			var values = new List<epsg_coordoperationparamvalue>() {
				new epsg_coordoperationparamvalue(){
					coord_op_code = coordOpCode,
					coord_op_method_code = coord_op_method_code,
					parameter_code = ParameterCodeConstants.LatitudeOfNaturalOrigin,
					parameter_value = OriginLat.DecimalDegrees,
					uom_code = 9102
				},
				new epsg_coordoperationparamvalue(){
					coord_op_code = coordOpCode,
					coord_op_method_code = coord_op_method_code,
					parameter_code = ParameterCodeConstants.LongitudeOfNaturalOrigin,
					parameter_value = CentralMeridian.DecimalDegrees,
					uom_code = 9102
				}
			};

			values.Add(new epsg_coordoperationparamvalue()
			{
				coord_op_code = coordOpCode,
				coord_op_method_code = coord_op_method_code,
				parameter_code = ParameterCodeConstants.ScaleFactorAtNaturalOrigin,
				parameter_value = ScaleFactor.ToUnity().Value,
				uom_code = ScaleUnits.EpsgUomUnity
			});

			values.Add(new epsg_coordoperationparamvalue()
			{
				coord_op_code = coordOpCode,
				coord_op_method_code = coord_op_method_code,
				parameter_code = ParameterCodeConstants.FalseEasting,
				parameter_value = FalseEasting.Value,
				uom_code = LengthUnits.GetUnit(FalseEasting.Units).EpsgCode
			});

			values.Add(new epsg_coordoperationparamvalue()
			{
				coord_op_code = coordOpCode,
				coord_op_method_code = coord_op_method_code,
				parameter_code = ParameterCodeConstants.FalseNorthing,
				parameter_value = FalseNorthing.Value,
				uom_code = LengthUnits.GetUnit(FalseNorthing.Units).EpsgCode
			});

			return values;
		}

		/// <summary>
		/// These are set by the constructors. After changing one, run
		/// UpdateParametersFromProperties, because ParameterStringList pairs names from the list
		/// with these values by index.
		/// </summary>
		public Latitude OriginLat { get; internal set; }
		public Scale ScaleFactor { get; internal set; }
		public Longitude CentralMeridian { get; internal set; }
		public Length FalseNorthing { get; internal set; }
		public Length FalseEasting { get; internal set; }

		public override List<string> ParameterStringList
		{
			get
			{
				return new List<string>()
				{
					String.Format("{0} {1}", ParameterList[0].parameter_name, OriginLat.ToString()),
					String.Format("{0} {1}", ParameterList[1].parameter_name, CentralMeridian.ToString()),
					String.Format("{0} {1}", ParameterList[2].parameter_name, ScaleFactor.ToString()),
					String.Format("{0} {1}", ParameterList[3].parameter_name, FalseEasting.ToString()),
					String.Format("{0} {1}", ParameterList[4].parameter_name, FalseNorthing.ToString()),
				};
			}
		}

		public override Coordinate Forward(Coordinate value)
		{
			var geoIn = value as Geographic2D;

			var semiMajorAxis = Ellipsoid.SemiMajorAxis.Metres;
			var flattening = 1.0 / Ellipsoid.InverseFlattening;// f

			var eSq = Ellipsoid.ESquared;// E2
			var e = Math.Sqrt(Ellipsoid.ESquared);// E
			var eprimeSq = Ellipsoid.EPrimeSquared;// EP2

			// n is the third flattening; a_array is the rectifying radius B = a/(1+n)·(1 + n²/4 +
			// n⁴/64).
			var n = flattening / (2.0 - flattening);
			var a_array = semiMajorAxis / (1.0 + n) * (1.0 + Math.Pow(n, 2.0) / 4.0 + Math.Pow(n, 4.0) / 64.0);

			// These are the forward series coefficients up to n⁴; Reverse uses a different set.
			var h1p = n / 2.0 - 2.0 / 3.0 * Math.Pow(n, 2.0) + 5.0 / 16.0 * Math.Pow(n, 3.0) + 41.0 / 180.0 * Math.Pow(n, 4.0);
			var h2p = 13.0 / 48.0 * (n * n) - 3.0 / 5.0 * (n * n * n) + 557.0 / 1440.0 * Math.Pow(n, 4);
			var h3p = 61.0 / 240.0 * Math.Pow(n, 3.0) - 103.0 / 140.0 * Math.Pow(n, 4.0);
			var h4p = 49561.0 / 161280.0 * Math.Pow(n, 4.0);

			// Handle poles
			double s_array = 0.0;
			// s_array is the meridian arc from the equator to the origin latitude: zero at the
			// equator, ±B·π/2 at the poles, and otherwise a times an e² series in φ0. Reverse
			// repeats this block, so any change here must be mirrored there.
			if (OriginLat == 0.0)
			{
				s_array = 0.0;
			}
			else if (OriginLat == 90.0)
			{
				s_array = a_array * Math.PI / 2;
			}
			else if (OriginLat == -90.0)
			{
				s_array = a_array * -Math.PI / 2;
			}
			else
			{
				var phi0 = OriginLat.Radians;
				s_array = semiMajorAxis * ((1.0 - eSq / 4.0 - 3.0 * eSq * eSq / 64.0 - 5.0 * eSq * eSq * eSq / 256.0) * phi0
					- (3.0 * eSq / 8.0 + 3.0 * eSq * eSq / 32.0 + 45.0 * eSq * eSq * eSq / 1024.0) * Math.Sin(2.0 * phi0)
					+ (15.0 * eSq * eSq / 256.0 + 45.0 * eSq * eSq * eSq / 1024.0) * Math.Sin(4.0 * phi0)
					- (35.0 * eSq * eSq * eSq / 3072.0) * Math.Sin(6.0 * phi0));
			}

			var lat = geoIn.Lat.Radians;
			var lon = geoIn.Lon.Radians;

			// Equations from UTM Grid System page, starting at p. 16
			// Arrays used to parse Eqn. 8-6 into parts

			// From Eqn. 8-8
			var psi = Math.Atan(Math.Sinh(Asinh(Math.Tan(lat)) - e * Atanh(e * Math.Sin(lat))));

			// From Eqn. 8-7
			var xi_p = Atanh(Math.Cos(psi) * Math.Sin(lon - CentralMeridian.Radians));

			// From Eqn. 8-6
			var eta_p = Math.Asin(Math.Sin(psi) * Math.Cosh(xi_p));

			// These terms carry the spherical coordinates onto the ellipsoid; with psi = 0 and Δλ
			// = 0, xi_p = eta_p = 0 and every term vanishes.
			var sum1 = h1p * Math.Sin(2.0 * eta_p) * Math.Cosh(2.0 * xi_p);
			var sum2 = h2p * Math.Sin(4.0 * eta_p) * Math.Cosh(4.0 * xi_p);
			var sum3 = h3p * Math.Sin(6.0 * eta_p) * Math.Cosh(6.0 * xi_p);
			var sum4 = h4p * Math.Sin(8.0 * eta_p) * Math.Cosh(8.0 * xi_p);

			// From Eqn. 8-6
			var eta = eta_p + sum1 + sum2 + sum3 + sum4;

			sum1 = h1p * Math.Cos(2.0 * eta_p) * Math.Sinh(2.0 * xi_p);
			sum2 = h2p * Math.Cos(4.0 * eta_p) * Math.Sinh(4.0 * xi_p);
			sum3 = h3p * Math.Cos(6.0 * eta_p) * Math.Sinh(6.0 * xi_p);
			sum4 = h4p * Math.Cos(8.0 * eta_p) * Math.Sinh(8.0 * xi_p);

			// From Eqn. 8-7
			var xi = xi_p + sum1 + sum2 + sum3 + sum4;

			// Easting = k0·B·xi and northing = k0·(B·eta − s_array). For example, with origin
			// latitude 0, a point on the central meridian at the equator gives xi = eta = 0, so
			// the result is exactly (FE, FN), i.e. (500000, 0) with the defaults.
			var e1 = Length.FromMetres(ScaleFactor.ToUnity().Value * a_array * xi);
			var n1 = Length.FromMetres(ScaleFactor.ToUnity().Value * (a_array * eta - s_array));

			return new Projected2D()
			{
				Northing = FalseNorthing + n1,
				Easting = FalseEasting + e1
			};
		}

		public override Coordinate Reverse(Coordinate value)
		{
			var gridin = value as Projected2D;

			// Grid offsets from the false origin; only their metre values are used below.
			var x = gridin.Easting - FalseEasting;// Without false easting
			var y = gridin.Northing - FalseNorthing;// Without false northing

			var semiMajorAxis = Ellipsoid.SemiMajorAxis.Metres;
			var flattening = 1.0 / Ellipsoid.InverseFlattening;// f

			var eSq = Ellipsoid.ESquared;// E2
			var eprimeSq = Ellipsoid.EPrimeSquared;// EP2
			var e = Math.Sqrt(Ellipsoid.ESquared);// E

			var n = flattening / (2.0 - flattening);
			var aArray = semiMajorAxis / (1.0 + n) * (1.0 + Math.Pow(n, 2.0) / 4.0 + Math.Pow(n, 4.0) / 64.0);

			// Inverse-series coefficients up to n⁴, distinct from those in Forward.
			var h1p = n / 2.0 - 2.0 / 3.0 * Math.Pow(n, 2.0) + 37.0 / 96.0 * Math.Pow(n, 3.0) - 1.0 / 360.0 * Math.Pow(n, 4.0);
			var h2p = 1.0 / 48.0 * Math.Pow(n, 2.0) + 1.0 / 15.0 * Math.Pow(n, 3.0) - 437.0 / 1440.0 * Math.Pow(n, 4.0);
			var h3p = 17.0 / 480.0 * Math.Pow(n, 3.0) - 37.0 / 840.0 * Math.Pow(n, 4.0);
			var h4p = 4397.0 / 161280.0 * Math.Pow(n, 4.0);

			// Handle poles
			double sArray;
			if (OriginLat == 0.0)
			{
				sArray = 0.0;
			}
			else if (OriginLat == 90.0)
			{
				sArray = aArray * Math.PI / 2;
			}
			else if (OriginLat == -90.0)
			{
				sArray = aArray * -Math.PI / 2;
			}
			else
			{
				var phi0 = OriginLat.Radians;
				sArray = semiMajorAxis * ((1.0 - eSq / 4.0 - 3.0 * eSq * eSq / 64.0 - 5.0 * eSq * eSq * eSq / 256.0) * phi0
					- (3.0 * eSq / 8.0 + 3.0 * eSq * eSq / 32.0 + 45.0 * eSq * eSq * eSq / 1024.0) * Math.Sin(2.0 * phi0)
					+ (15.0 * eSq * eSq / 256.0 + 45.0 * eSq * eSq * eSq / 1024.0) * Math.Sin(4.0 * phi0) - (35.0 * eSq * eSq * eSq / 3072.0) * Math.Sin(6.0 * phi0));
			}


			// Equations from UTM Grid System page, starting at p. 18
			// Arrays used to parse Eqn. 8-21 into parts

			double sum1;
			double sum2;
			double sum3;
			double sum4;

			var massaged_x = x.Metres;

			// Scales to a sphere of radius k0·B. Adding k0·s_array back measures eta from the
			// equator, so y = 0 with origin latitude 0 gives eta = 0.
			var xi = massaged_x / (aArray * ScaleFactor.ToUnity().Value);
			var y_withoutSArray = y.Metres + ScaleFactor.ToUnity().Value * sArray;
			var eta = y_withoutSArray / (aArray * ScaleFactor.ToUnity().Value);

			sum1 = h1p * Math.Sin(2.0 * eta) * Math.Cosh(2.0 * xi);
			sum2 = h2p * Math.Sin(4.0 * eta) * Math.Cosh(4.0 * xi);
			sum3 = h3p * Math.Sin(6.0 * eta) * Math.Cosh(6.0 * xi);
			sum4 = h4p * Math.Sin(8.0 * eta) * Math.Cosh(8.0 * xi);

			// From Eqn. 8-20
			var eta_p = eta - (sum1 + sum2 + sum3 + sum4);

			sum1 = h1p * Math.Cos(2.0 * eta) * Math.Sinh(2.0 * xi);
			sum2 = h2p * Math.Cos(4.0 * eta) * Math.Sinh(4.0 * xi);
			sum3 = h3p * Math.Cos(6.0 * eta) * Math.Sinh(6.0 * xi);
			sum4 = h4p * Math.Cos(8.0 * eta) * Math.Sinh(8.0 * xi);

			// E1 - From Eqn 8-21
			var xi_p = xi - (sum1 + sum2 + sum3 + sum4);

			// psi - From Eqn. 8-9
			var psi = Math.Asin(Math.Sin(eta_p) / Math.Cosh(xi_p));

			// epsilon - Derived from Eqn. 8-22
			var epsilon = 1.0e10;

			// Begin by initializing tanTol - From Eqn. 8-22
			var tanTol = Asinh(Math.Tan(psi));

			// Solves Q' = Q + e·atanh(e·tanh Q') by fixed-point iteration, starting from Q =
			// asinh(tan psi) and stopping when successive values differ by at most 1e-9. lat =
			// atan(sinh Q') then recovers the geodetic latitude.
			var numericLat = tanTol + e * Atanh(e * Math.Tanh(tanTol));
			while (epsilon > 1.0e-9)
			{
				var numericLat2 = tanTol + e * Atanh(e * Math.Tanh(numericLat));
				epsilon = Math.Abs(numericLat - numericLat2);
				numericLat = numericLat2;
			}

			var lat = Math.Atan(Math.Sinh(numericLat));

			// From Eqn. 8-9
			var lon = CentralMeridian.Radians + Math.Asin(Math.Tanh(xi_p) / Math.Cos(psi));

			// Longitude is the central meridian plus asin(tanh xi_p / cos psi), and the result is
			// not wrapped into any range.
			return new Geographic2D() { Lat = Latitude.FromRadians(lat), Lon = Longitude.FromRadians(lon) };
		}

		/// <summary>
		/// Inverse hyperbolic tangent via logs; |x| = 1 gives infinity, and |x| &gt; 1 gives NaN
		/// because Math.Log of a negative number is NaN.
		/// </summary>
		private double Atanh(double x)
		{
			return (Math.Log(x + 1.0) - Math.Log(1.0 - x)) / 2.0;
		}
		/// <summary>
		/// Inverse hyperbolic sine, computed as log(x + √(x²+1)).
		/// </summary>
		private double Asinh(double x)
		{
			return Math.Log(x + Math.Sqrt((x * x) + 1.0));
		}

		/// <summary>
		/// Returns grid convergence in degrees as a fifth-order series in Δλ (radians): sinφ·Δλ +
		/// c3·Δλ³ + c5·Δλ⁵, so it is zero on the central meridian and at the equator. For example,
		/// φ = 45° and Δλ = 1° give a first term of 0.70711 × 0.017453 = 0.012341 rad, about
		/// 0.707°.
		/// </summary>
		public override double MeridianConvergence(Geographic2D geoIn)
		{
			var lat = geoIn.Lat.Radians;
			var lon = geoIn.Lon;

			var dangleCm = (lon - CentralMeridian.DecimalDegrees).Radians;
			var eprimeSq = Ellipsoid.EPrimeSquared;

			var sinLat = Math.Sin(lat);
			var cosLat = Math.Cos(lat);

			var cosLatSquared = cosLat * cosLat;
			var cos4Lat = Math.Pow(cosLat, 4.0);

			var eprimeSqSquared = Math.Pow(eprimeSq, 2.0);
			var conv = sinLat;

			// Coefficients from OGP
			var c3 = 1.0 / 3.0 * sinLat * cosLatSquared * (1.0 + 3.0 * cosLatSquared * eprimeSq + 2.0 * eprimeSqSquared * cos4Lat);
			var c5 = 1.0 / 15.0 * sinLat * cosLatSquared * (-1.0 + 3.0 * cosLatSquared);
			var pc = (conv * dangleCm + c3 * Math.Pow(dangleCm, 3.0) + c5 * Math.Pow(dangleCm, 5.0)) * rad2deg;

			return pc;
		}

		/// <summary>
		/// Point scale factor k = k0·(1 + c2·Δλ² + c4·Δλ⁴), which equals k0 on the central
		/// meridian. For example, at the equator with Δλ = 3° (0.05236 rad) and e'² = 0.00674: c2 =
		/// 0.50337, c2·Δλ² ≈ 0.00138 and the c4 term ≈ 0.0000016, so k ≈ 1.0013816 × 0.9996 ≈
		/// 1.00098.
		/// </summary>
		public override double PointScaleFactor(Geographic2D geoIn)
		{
			var lat = geoIn.Lat.Radians;
			var lon = geoIn.Lon;

			var dangleCm = (lon - CentralMeridian.DecimalDegrees).Radians;
			var eprimeSq = Ellipsoid.EPrimeSquared;

			var sinLat = Math.Sin(lat);
			var cosLat = Math.Cos(lat);

			var presCosLatSquared = cosLat * cosLat;
			var cos4Lat = Math.Pow(cosLat, 4.0);

			var c2 = 1.0 / 2.0 * presCosLatSquared * (1.0 + eprimeSq * presCosLatSquared);
			var c4 = 1.0 / 24.0 * presCosLatSquared * (-4.0 + (9.0 - 28.0 * eprimeSq) * presCosLatSquared + 42.0 * eprimeSq * cos4Lat);
			var psf = (1.0 + c2 * Math.Pow(dangleCm, 2.0) + c4 * Math.Pow(dangleCm, 4.0)) * ScaleFactor.Unity;

			return psf;
		}
	}
}
