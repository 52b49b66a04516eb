/*
 * Shifts a geographic latitude, longitude and height from the source ellipsoid to the target
 * ellipsoid with the abridged Molodensky formulas, using three translation lengths read once from
 * the operation's parameter list. Forward evaluates the shift at the input point with
 * source-ellipsoid radii. Reverse runs the same formulas with the ellipsoids swapped and the
 * translations negated, evaluated at the point it is given. Both read the ellipsoids from CoordOp
 * on every call and return a new Geographic3D without writing to the input.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Transforms
{
	public class AbridgedMolodensky : CoordinateOperationMethod
	{
		private Length dX;
		private Length dY;
		private Length dZ;

		public AbridgedMolodensky(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
			: base(epsgCoordOpMethod, coordOperation)
		{
			coord_op_method_code = (int)EpsgMethodCode.Abridged_Molodensky;

			// Parameters are taken by position: entries 0, 1 and 2 are the X, Y and Z
			// translations, each converted with its own unit code.
			dX = Length.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
			dY = Length.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
			dZ = Length.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);
		}

		public override Coordinate Forward(Coordinate value)
		{
			var geographic = value as Geographic3D;

			var phi = geographic.Lat.Radians;
			var lam = geographic.Lon.Radians;

			var sourceEllipsoid = CoordOp.SourceEllipsoid;
			var sourceA = sourceEllipsoid.SemiMajorAxis.Metres;
			var sourceF = 1 / sourceEllipsoid.InverseFlattening;
			var sourceEsq = sourceEllipsoid.ESquared;

			// These are the radii of curvature at phi: M in the meridian, a(1 − e²)/(1 −
			// e²·sin²phi)^1.5, and N in the prime vertical, a/√(1 − e²·sin²phi). Both are in
			// metres because a is.
			var sourceM = sourceA * (1.0 - sourceEsq) / Math.Pow(Math.Sqrt(1.0 - sourceEsq * Math.Pow(Math.Sin(phi), 2.0)), 3);
			var sourceN = sourceA / Math.Sqrt(1.0 - sourceEsq * Math.Pow(Math.Sin(phi), 2.0));

			var targetEllipsoid = CoordOp.TargetEllipsoid;
			// Differences run target minus source. For example, a source semi-major axis of
			// 6378388 m and a target of 6378137 m give da = −251 m.
			var da = (targetEllipsoid.SemiMajorAxis - sourceEllipsoid.SemiMajorAxis).Metres;
			var df = 1 / targetEllipsoid.InverseFlattening - sourceF;

			var t_x = dX.Metres;
			var t_y = dY.Metres;
			var t_z = dZ.Metres;

			var dr = Math.Sin(4.84813681109536e-06);

			// The latitude and longitude shifts are divided by M·dr and N·cos(phi)·dr here, then
			// by 3600 below before the angle shifts are built. Near latitude ±90° cos(phi)
			// approaches zero, so dLam grows without bound.
			var dPhi = (-t_x * Math.Sin(phi) * Math.Cos(lam) - t_y * Math.Sin(phi) * Math.Sin(lam) + t_z * Math.Cos(phi) + (sourceA * df + sourceF * da) * Math.Sin(2.0 * phi)) / (sourceM * dr);
			var dLam = (-t_x * Math.Sin(lam) + t_y * Math.Cos(lam)) / (sourceN * Math.Cos(phi) * dr);
			// The height shift is already in metres and is converted to the input's elevation unit
			// before it is added.
			var dH = t_x * Math.Cos(phi) * Math.Cos(lam) + t_y * Math.Cos(phi) * Math.Sin(lam) + t_z * Math.Sin(phi) + (sourceA * df + sourceF * da) * Math.Pow(Math.Sin(phi), 2.0) - da;

			var latShift = new Latitude(dPhi / 3600.0);
			var lonShift = new Longitude(dLam / 3600.0);
			var elevationShift = Length.FromMetres(dH);

			return (new Geographic3D() { Lat = geographic.Lat + latShift, Lon = geographic.Lon + lonShift, Elevation = geographic.Elevation + elevationShift.ToUnitType(geographic.Elevation.Units) });
		}

		public override Coordinate Reverse(Coordinate value)
		{
			var geographic = value as Geographic3D;

			var phi = geographic.Lat.Radians;
			var lam = geographic.Lon.Radians;

			var targetEllipsoid = CoordOp.TargetEllipsoid;
			var targetA = targetEllipsoid.SemiMajorAxis.Metres;
			var targetF = 1 / targetEllipsoid.InverseFlattening;
			var targetEsq = targetEllipsoid.ESquared;

			var targetM = targetA * (1.0 - targetEsq) / Math.Pow(Math.Sqrt(1.0 - targetEsq * Math.Pow(Math.Sin(phi), 2.0)), 3);
			var targetN = targetA / Math.Sqrt(1.0 - targetEsq * Math.Pow(Math.Sin(phi), 2.0));

			var sourceEllipsoid = CoordOp.SourceEllipsoid;
			var da = (sourceEllipsoid.SemiMajorAxis - targetEllipsoid.SemiMajorAxis).Metres;
			var df = 1 / sourceEllipsoid.InverseFlattening - targetF;

			// The inverse uses the target ellipsoid's radii, source-minus-target differences and
			// negated translations, all evaluated at the given point, so Reverse mirrors Forward
			// term by term rather than solving it backwards.
			var t_x = -dX.Metres;
			var t_y = -dY.Metres;
			var t_z = -dZ.Metres;

			var dr = Math.Sin(4.84813681109536e-06);

			var dPhi = (-t_x * Math.Sin(phi) * Math.Cos(lam) - t_y * Math.Sin(phi) * Math.Sin(lam) + t_z * Math.Cos(phi) + (targetA * df + targetF * da) * Math.Sin(2.0 * phi)) / (targetM * dr);
			var dLam = (-t_x * Math.Sin(lam) + t_y * Math.Cos(lam)) / (targetN * Math.Cos(phi) * dr);
			var dH = t_x * Math.Cos(phi) * Math.Cos(lam) + t_y * Math.Cos(phi) * Math.Sin(lam) + t_z * Math.Sin(phi) + (targetA * df + targetF * da) * Math.Pow(Math.Sin(phi), 2.0) - da;

			var latShift = new Latitude(dPhi / 3600.0);
			var lonShift = new Longitude(dLam / 3600.0);
			var elevationShift = Length.FromMetres(dH);

			return (new Geographic3D() { Lat = geographic.Lat + latShift, Lon = geographic.Lon + lonShift, Elevation = geographic.Elevation + elevationShift.ToUnitType(geographic.Elevation.Units) });
		}
	}
}
