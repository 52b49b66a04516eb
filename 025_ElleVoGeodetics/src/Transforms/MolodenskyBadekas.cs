/*
 * Applies a seven-parameter similarity transformation about a fixed rotation point to geocentric
 * X, Y, Z in metres, with subclasses that wrap it for geographic 2D and 3D coordinates. The
 * constructor reads the translations, rotations, scale and rotation point from the parameter list
 * by position. It then builds the rotation, translation and pivot matrices once, and Forward and
 * Reverse only read them. The geographic subclasses convert to geocentric on one ellipsoid, call
 * the base transform and convert back on the other ellipsoid, with source and target swapped for
 * Reverse.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.MatPack;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using ElleVo.Geodetics.Conversions;

namespace ElleVo.Geodetics.Transforms
{
	public class MolodenskyBadekas : CoordinateOperationMethod
	{
		#region Protected Fields

		protected Length dx;
		protected Length dy;
		protected Length dz;

		protected Angle rx;
		protected Angle ry;
		protected Angle rz;

		protected Length xp;
		protected Length yp;
		protected Length zp;

		protected Scale dS;

		#endregion

		#region Private Fields

		private Matrix fwdRotation;
		private Matrix fwdTranslation;
		private Matrix revRotation;
		private Matrix revTranslation;
		private Matrix rotationPoint;

		#endregion

		public MolodenskyBadekas(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
			: base(epsgCoordOpMethod, coordOperation)
		{
			coord_op_method_code = (int)EpsgMethodCode.Molodensky_Badekas;

			// Entries 0–2 are translations, 3–5 rotations, 6 the scale difference and 7–9 the
			// rotation point coordinates.
			dx = Length.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
			dy = Length.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
			dz = Length.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);

			rx = Angle.FromEpsgUom(ParameterList[3].parameter_value.Value, ParameterList[3].uom_code.Value);
			ry = Angle.FromEpsgUom(ParameterList[4].parameter_value.Value, ParameterList[4].uom_code.Value);
			rz = Angle.FromEpsgUom(ParameterList[5].parameter_value.Value, ParameterList[5].uom_code.Value);

			dS = Scale.FromEpsgUom(ParameterList[6].parameter_value.Value, ParameterList[6].uom_code.Value);

			xp = Length.FromEpsgUom(ParameterList[7].parameter_value.Value, ParameterList[0].uom_code.Value);
			yp = Length.FromEpsgUom(ParameterList[8].parameter_value.Value, ParameterList[1].uom_code.Value);
			zp = Length.FromEpsgUom(ParameterList[9].parameter_value.Value, ParameterList[2].uom_code.Value);

			// This must run after every parameter field is set, because the matrices copy their
			// values. Later changes to the protected fields have no effect on Forward or Reverse.
			BuildMatrixes();
		}

		private void BuildMatrixes()
		{
			var dRx = rx.Radians;
			var dRy = ry.Radians;
			var dRz = rz.Radians;

			// The off-diagonal entries hold the rotation angles in radians. The reverse matrix
			// below flips every one of these signs, which makes it the transpose of the forward
			// one.
			fwdRotation = new Matrix(3, 3, 1) { [0, 1] = dRz, [0, 2] = -dRy, [1, 0] = -dRz, [1, 2] = dRx, [2, 0] = dRy, [2, 1] = -dRx };
			fwdTranslation = new Matrix(3, 1) { [0, 0] = dx.Metres, [1, 0] = dy.Metres, [2, 0] = dz.Metres };

			revRotation = new Matrix(3, 3, 1) { [0, 1] = -dRz, [0, 2] = dRy, [1, 0] = dRz, [1, 2] = -dRx, [2, 0] = -dRy, [2, 1] = dRx };
			revTranslation = new Matrix(3, 1) { [0, 0] = -dx.Metres, [1, 0] = -dy.Metres, [2, 0] = -dz.Metres };

			// This is the pivot for both directions: points are shifted by it before rotation and
			// scaling and shifted back afterwards.
			rotationPoint = new Matrix(3, 1) { [0, 0] = xp.Metres, [1, 0] = yp.Metres, [2, 0] = zp.Metres };
		}

		public override Coordinate Forward(Coordinate value)
		{
			var geocentric = value as Geocentric;
			var sourceGeo = new Matrix(3, 1) { [0, 0] = geocentric.X.Metres, [1, 0] = geocentric.Y.Metres, [2, 0] = geocentric.Z.Metres };

			// Rotates and scales the offset from the pivot, then adds back the pivot and the
			// translation. A point equal to the rotation point comes out as rotation point plus
			// translation, whatever the rotations and scale are.
			var target = fwdRotation * (sourceGeo - rotationPoint) * (1 + dS.ToUnity().Value) + rotationPoint + fwdTranslation;

			return new Geocentric() { X = new Length(target[0, 0]), Y = new Length(target[1, 0]), Z = new Length(target[2, 0]) };
		}

		public override Coordinate Reverse(Coordinate value)
		{
			var geocentric = value as Geocentric;
			var targetGeo = new Matrix(3, 1) { [0, 0] = geocentric.X.Metres, [1, 0] = geocentric.Y.Metres, [2, 0] = geocentric.Z.Metres };

			// Uses the sign-flipped rotation, the factor (1 − dS) and the negated translation in
			// the same order as Forward. For example, a scale difference of 1e-5 after ToUnity
			// gives a factor of 1.00001 in Forward and 0.99999 here.
			var source = revRotation * (targetGeo - rotationPoint) * (1 - dS.ToUnity().Value) + rotationPoint + revTranslation;

			return new Geocentric() { X = new Length(source[0, 0]), Y = new Length(source[1, 0]), Z = new Length(source[2, 0]) };
		}
	}

	/// <summary>
	/// Accepts and returns latitude and longitude only.
	/// </summary>
	internal class MolodenskyBadekasGeog2D : MolodenskyBadekas
	{
		public MolodenskyBadekasGeog2D(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
			: base(epsgCoordOpMethod, coordOperation)
		{
			coord_op_method_code = (int)EpsgMethodCode.Molodensky_Badekas_Geog_2D;
		}

		public override Coordinate Forward(Coordinate value)
		{
			var geo2D = value as Geographic2D;
			// No elevation is set on the intermediate 3D point, and the height produced on the
			// target ellipsoid is dropped from the result.
			var geo3D = new Geographic3D() { Lat = geo2D.Lat, Lon = geo2D.Lon };

			// Each geocentric conversion must use the ellipsoid of the side the coordinate is on.
			// Forward uses the source ellipsoid before the base transform and the target ellipsoid
			// after it, and Reverse uses them in the opposite order.
			var converter = new GeographicGeocentric() { CoordOp = CoordOp, Ellipsoid = CoordOp.SourceEllipsoid };
			var geocentric = converter.Forward(geo3D) as Geocentric;

			var transformGeocentric = base.Forward(geocentric) as Geocentric;

			converter = new GeographicGeocentric() { CoordOp = CoordOp, Ellipsoid = CoordOp.TargetEllipsoid };
			var geo3DTarget = converter.Reverse(transformGeocentric) as Geographic3D;

			return (new Geographic2D() { Lat = geo3DTarget.Lat, Lon = geo3DTarget.Lon });
		}

		public override Coordinate Reverse(Coordinate value)
		{
			var geo2D = value as Geographic2D;
			var geo3D = new Geographic3D() { Lat = geo2D.Lat, Lon = geo2D.Lon };

			var converter = new GeographicGeocentric() { CoordOp = CoordOp, Ellipsoid = CoordOp.TargetEllipsoid };
			var geocentric = converter.Forward(geo3D) as Geocentric;

			var transformGeocentric = base.Reverse(geocentric) as Geocentric;

			converter = new GeographicGeocentric() { CoordOp = CoordOp, Ellipsoid = CoordOp.SourceEllipsoid };
			var geo3DTarget = converter.Reverse(transformGeocentric) as Geographic3D;

			return (new Geographic2D() { Lat = geo3DTarget.Lat, Lon = geo3DTarget.Lon });
		}
	}

	/// <summary>
	/// Performs the same round trip as the 2D variant, but the height is carried through the
	/// geocentric conversion and back.
	/// </summary>
	public class MolodenskyBadekasGeog3D : MolodenskyBadekas
	{
		public MolodenskyBadekasGeog3D(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
			: base(epsgCoordOpMethod, coordOperation)
		{
			coord_op_method_code = (int)EpsgMethodCode.Molodensky_Badekas_Geog_3D;
		}

		public override Coordinate Forward(Coordinate value)
		{
			var geo3D = value as Geographic3D;

			var converter = new GeographicGeocentric() { CoordOp = CoordOp, Ellipsoid = CoordOp.SourceEllipsoid };
			var geocentric = converter.Forward(geo3D) as Geocentric;

			var transformGeocentric = base.Forward(geocentric) as Geocentric;

			converter = new GeographicGeocentric() { CoordOp = CoordOp, Ellipsoid = CoordOp.TargetEllipsoid };
			return (converter.Reverse(transformGeocentric) as Geographic3D);
		}

		public override Coordinate Reverse(Coordinate value)
		{
			var geo3D = value as Geographic3D;

			var converter = new GeographicGeocentric() {CoordOp = CoordOp, Ellipsoid = CoordOp.TargetEllipsoid};
			var geocentric = converter.Forward(geo3D) as Geocentric;

			var transformGeocentric = base.Reverse(geocentric) as Geocentric;

			converter = new GeographicGeocentric() {CoordOp = CoordOp, Ellipsoid = CoordOp.SourceEllipsoid};
			return (converter.Reverse(transformGeocentric) as Geographic3D);
		}
	}
}
