/*
 * Implements the spherical Mercator used for web maps, with the ellipsoid's semi-major axis as the
 * sphere radius. Forward maps latitude/longitude to easting/northing, and Reverse inverts both in
 * closed form without iteration. Parameters are read by position from the base's ParameterList at
 * construction.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using System;
using System.Collections.Generic;

namespace ElleVo.Geodetics.Conversions
{
	public class PopularVisualisationPseudoMercator : MapProjection
	{
		Latitude originLat;
		Longitude originLon;
		Length falseNorthing;
		Length falseEasting;

		public PopularVisualisationPseudoMercator(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
			: base(epsgCoordOpMethod, coordOperation)
		{
			// The method code is forced to 1024 after the base constructor runs. The assumed
			// parameter order is 0 origin latitude, 1 origin longitude, 2 false easting, 3 false
			// northing.
			coord_op_method_code = 1024;

			originLat = Latitude.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
			originLon = Longitude.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
			falseEasting = Length.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);
			falseNorthing = Length.FromEpsgUom(ParameterList[3].parameter_value.Value, ParameterList[3].uom_code.Value);
		}

		public override List<string> ParameterStringList
		{
			get
			{
				return new List<string>()
				{
					String.Format("{0} {1}", ParameterList[0].parameter_name, originLat.ToString()),
					String.Format("{0} {1}", ParameterList[1].parameter_name, originLon.ToString()),
					String.Format("{0} {1}", ParameterList[2].parameter_name, falseEasting.ToString()),
					String.Format("{0} {1}", ParameterList[3].parameter_name, falseNorthing.ToString()),
				};
			}
		}

		public override Coordinate Forward(Coordinate value)
		{
			var geoIn = value as Geographic2D;

			var rO = Ellipsoid.SemiMajorAxis.Metres;
			var x = Length.FromMetres(rO * (geoIn.Lon - originLon).Radians);
			// y = R·ln tan(π/4 + φ/2); for example, φ = 45° gives ln 2.41421 = 0.88137, so R =
			// 6378137 m yields about 5621521 m. The longitude difference above is used as it
			// comes, with no normalisation.
			var y = Length.FromMetres(rO * Math.Log(Math.Tan((Math.PI / 4.0) + (geoIn.Lat.Radians / 2.0))));

			return new Projected2D()
			{
				Northing = falseNorthing + y.ToUnitType(falseNorthing.Units),
				Easting = falseEasting + x.ToUnitType(falseEasting.Units)
			};
		}

		public override Coordinate Reverse(Coordinate value)
		{
			var gridin = value as Projected2D;
			var rO = Ellipsoid.SemiMajorAxis.Metres;

			var yr = (falseNorthing.Metres - gridin.Northing.Metres) / rO;
			// Inverts the northing formula; for example, N = FN gives e^0 = 1, atan 1 = π/4 and a
			// latitude of 0.
			var latitude = Latitude.FromRadians((Math.PI / 2.0) - (2.0 * Math.Atan(Math.Pow(Math.E, yr))));

			var xr = (gridin.Easting.Metres - falseEasting.Metres) / rO;
			var longitude = Longitude.FromRadians(xr) + originLon;

			return new Geographic2D(latitude, longitude);
		}
	}
}
