/*
 * Applies a seven-parameter position-vector transformation to geocentric X, Y, Z in metres. The
 * constructor fills the public translation, rotation and scale properties from the parameter list
 * by position. It then builds the forward and reverse rotation and translation matrices once.
 * Forward and Reverse read only those matrices and the scale property.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.MatPack;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Transforms
{
	public class PositionVectorTransformation : CoordinateOperationMethod
	{
		private Matrix fwdRotation;
		private Matrix fwdTranslation;
		private Matrix revRotation;
		private Matrix revTranslation;

		public PositionVectorTransformation(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) :
			base(epsgCoordOpMethod, coordOperation)
		{
			coord_op_method_code = (int)EpsgMethodCode.Position_Vector;

			// The order matters: BuildMatrixes reads the properties that this call sets.
			UpdatePropertiesFromParameters();
			BuildMatrixes();
		}

		private void UpdatePropertiesFromParameters()
		{
			Dx = Length.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
			Dy = Length.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
			Dz = Length.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);

			Rx = Angle.FromEpsgUom(ParameterList[3].parameter_value.Value, ParameterList[3].uom_code.Value);
			Ry = Angle.FromEpsgUom(ParameterList[4].parameter_value.Value, ParameterList[4].uom_code.Value);
			Rz = Angle.FromEpsgUom(ParameterList[5].parameter_value.Value, ParameterList[5].uom_code.Value);

			M = Scale.FromEpsgUom(ParameterList[6].parameter_value.Value, ParameterList[6].uom_code.Value);
		}

		private void BuildMatrixes()
		{
			// The rotation angles sit off the diagonal in radians. revRotation flips each sign,
			// which makes it the transpose of fwdRotation.
			fwdRotation = new Matrix(3, 3, 1)
			{
				[0, 1] = -Rz.Radians,
				[0, 2] = Ry.Radians,
				[1, 0] = Rz.Radians,
				[1, 2] = -Rx.Radians,
				[2, 0] = -Ry.Radians,
				[2, 1] = Rx.Radians
			};

			revRotation = new Matrix(3, 3, 1)
			{
				[0, 1] = Rz.Radians,
				[0, 2] = -Ry.Radians,
				[1, 0] = -Rz.Radians,
				[1, 2] = Rx.Radians,
				[2, 0] = Ry.Radians,
				[2, 1] = -Rx.Radians
			};

			fwdTranslation = new Matrix(3, 1);
			fwdTranslation[0, 0] = Dx.Metres;
			fwdTranslation[1, 0] = Dy.Metres;
			fwdTranslation[2, 0] = Dz.Metres;

			revTranslation = new Matrix(3, 1);
			revTranslation[0, 0] = -Dx.Metres;
			revTranslation[1, 0] = -Dy.Metres;
			revTranslation[2, 0] = -Dz.Metres;
		}

		/// <summary>
		/// Setting these after construction does not rebuild the matrices, so Forward and Reverse
		/// keep the values read in the constructor. The exception is M, which both methods read on
		/// every call.
		/// </summary>
		public Length Dx { get; internal set; }
		public Length Dy { get; internal set; }
		public Length Dz { get; internal set; }

		public Angle Rx { get; internal set; }
		public Angle Ry { get; internal set; }
		public Angle Rz { get; internal set; }

		public Scale M { get; internal set; }

		public override Coordinate Forward(Coordinate value)
		{
			var geocentric = value as Geocentric;

			var geocentricMatrix = new Matrix(3, 1);
			geocentricMatrix[0, 0] = geocentric.X.Metres;
			geocentricMatrix[1, 0] = geocentric.Y.Metres;
			geocentricMatrix[2, 0] = geocentric.Z.Metres;

			var rotatedGeocentricMatrix = fwdRotation * geocentricMatrix;

			// Rotation is applied first, then scaling by 1 + M. The translation is added last and
			// is not scaled.
			var target = rotatedGeocentricMatrix * (1.0 + M.ToUnity().Value) + fwdTranslation;

			return new Geocentric() { X = new Length(target[0, 0]), Y = new Length(target[1, 0]), Z = new Length(target[2, 0]) };
		}

		public override Coordinate Reverse(Coordinate value)
		{
			var geocentric = value as Geocentric;

			var geocentricMatrix = new Matrix(3, 1);
			geocentricMatrix[0, 0] = geocentric.X.Metres;
			geocentricMatrix[1, 0] = geocentric.Y.Metres;
			geocentricMatrix[2, 0] = geocentric.Z.Metres;

			var rotatedGeocentricMatrix = revRotation * geocentricMatrix;
			// Mirrors Forward with the transposed rotation, the factor 1 − M and the negated
			// translation, applied in the same order as Forward rather than undoing its steps in
			// reverse order.
			var source = rotatedGeocentricMatrix * (1.0 - M.ToUnity().Value) + revTranslation;

			return new Geocentric() { X = new Length(source[0, 0]), Y = new Length(source[1, 0]), Z = new Length(source[2, 0]) };
		}
	}
}
