/*
 * Converts between geographic latitude/longitude and ellipsoidal Mercator grid coordinates that
 * use a single scale factor at the origin. Parameters come either from fixed defaults or, by
 * position, from the five-entry ParameterList supplied through the MapProjection base. Forward
 * turns the longitude offset into an easting and uses a closed-form log of latitude for the
 * northing. Reverse inverts the northing by fixed-point iteration and the easting directly.
 * Projected results take the units of the false easting and false northing.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using System;
using System.Collections.Generic;

namespace ElleVo.Geodetics.Conversions
{
	public class Mercator1SP : MapProjection
	{
		Latitude originLat;
		Longitude originLon;
		Length falseNorthing;
		Length falseEasting;
		Scale scaleFactor;

		/// <summary>
		/// Sets defaults, method code 9804 and metre output units; unlike the other constructor it
		/// reads nothing from ParameterList.
		/// </summary>
		public Mercator1SP()
		{
			originLat = new Latitude(0.0);
			originLon = new Longitude(-180.0);
			falseEasting = new Length(0.0);
			falseNorthing = new Length(0.0);
			scaleFactor = new Scale(0.0, ScaleUnit.Coefficient);

			UoM = LengthUnits.GetUnit(LengthUnit.Metre);

			coord_op_method_code = 9804;
			coord_op_method_name = "Mercator (variant A)";
		}
		public Mercator1SP(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
			: base(epsgCoordOpMethod, coordOperation)
		{
			// Reads ParameterList by position (0 origin latitude, 1 origin longitude, 2 scale
			// factor, 3 false easting, 4 false northing), converting each value from its EPSG unit
			// code; ParameterStringList relies on the same order.
			originLat = Latitude.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
			originLon = Longitude.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
			scaleFactor = Scale.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);
			falseEasting = Length.FromEpsgUom(ParameterList[3].parameter_value.Value, ParameterList[3].uom_code.Value);
			falseNorthing = Length.FromEpsgUom(ParameterList[4].parameter_value.Value, ParameterList[4].uom_code.Value);

			// The output length unit follows the false easting's unit.
			UoM = LengthUnits.GetUnit(falseEasting.Units);
		}

		public override List<string> ParameterStringList
		{
			get
			{
				return new List<string>()
				{
					String.Format("{0} {1}", ParameterList[0].parameter_name, originLat.ToString()),
					String.Format("{0} {1}", ParameterList[1].parameter_name, originLon.ToString()),
					String.Format("{0} {1}", ParameterList[2].parameter_name, scaleFactor.ToString()),
					String.Format("{0} {1}", ParameterList[3].parameter_name, falseEasting.ToString()),
					String.Format("{0} {1}", ParameterList[4].parameter_name, falseNorthing.ToString()),
				};
			}
		}

		public override Coordinate Forward(Coordinate value)
		{
			Geographic2D geoIn = value as Geographic2D;

			var semiMajorAxis = Ellipsoid.SemiMajorAxis.Metres;
			// The square root of ESquared, that is e; the formulas below use this value wherever e
			// appears.
			var flattening = Math.Sqrt(Ellipsoid.ESquared);

			var sinLat = Math.Sin(geoIn.Lat.Radians);
			var cosLat = Math.Cos(geoIn.Lat.Radians);

			var sinOriginLat = Math.Sin(Math.Abs(originLat.Radians));
			var cosOriginLat = Math.Cos(Math.Abs(originLat.Radians));

			double k0 = scaleFactor.Value;
			double k0a = semiMajorAxis * k0;

			/* Delta(Lon) must be < pi. */
			var deltaLon = geoIn.Lon - originLon;
			deltaLon = deltaLon.Normalize();

			// The easting offset is k0·a·Δλ; for example, k0 = 1, a = 6378137 m and Δλ = 1°
			// (0.0174533 rad) give about 111319.5 m.
			var e1 = Length.FromMetres(k0a * deltaLon.Radians);

			// Half the log of (1+sinφ)/(1−sinφ) equals ln tan(π/4+φ/2), so this is
			// k0·a·ln[tan(π/4+φ/2)·((1−e sinφ)/(1+e sinφ))^(e/2)]; at φ = ±90° one factor becomes
			// zero and the log becomes infinite.
			var n1 = Length.FromMetres(semiMajorAxis * k0 / 2.0 * Math.Log((1.0 + sinLat) / (1.0 - sinLat) * Math.Pow((1.0 - flattening * sinLat) / (1.0 + flattening * sinLat), flattening)));

			return new Projected2D()
			{
				Northing = falseNorthing + n1.ToUnitType(falseNorthing.Units),
				Easting = falseEasting + e1.ToUnitType(falseEasting.Units)
			};
		}

		public override Coordinate Reverse(Coordinate value)
		{
			Projected2D gridin = value as Projected2D;

			var semiMajorAxis = Ellipsoid.SemiMajorAxis.Metres;
			var flattening = Math.Sqrt(Ellipsoid.ESquared);

			var sinOriginLat = Math.Sin(Math.Abs(originLat.Radians));
			var cosOriginLat = Math.Cos(Math.Abs(originLat.Radians));

			double k0 = scaleFactor.Value;
			double k0a = semiMajorAxis * k0;

			// u is t = exp(−(N − FN)/(k0·a)), and the first guess π/2 − 2·atan t is the spherical
			// latitude; for example, N = FN gives t = 1 and φ = 0.
			var u = Math.Exp((falseNorthing - gridin.Northing).Metres / (semiMajorAxis * k0));
			var lat = Math.PI / 2.0 - 2.0 * Math.Atan(u);
			double delta = 1e10;
			// Iterates φ = π/2 − 2·atan(t·((1−e sinφ)/(1+e sinφ))^(e/2)) until successive values
			// differ by at most 1e-9 rad; there is no iteration cap.
			while (delta > 1e-9)
			{
				var sinLat = Math.Sin(lat);
				var latLast = Math.PI / 2.0 - 2.0 * Math.Atan(u * Math.Pow((1.0 - flattening * sinLat) / (1.0 + flattening * sinLat), flattening / 2.0));
				delta = Math.Abs(latLast - lat);
				lat = latLast;
			}

			return new Geographic2D()
			{
				Lat = Latitude.FromRadians(lat),
				Lon = Longitude.FromRadians((gridin.Easting - falseEasting).Metres / k0a) + originLon
			};
		}

	}
}
