/*
 * Applies a 7-parameter Helmert transformation to geocentric coordinates in the position vector
 * sign convention, using values for a single epoch with no rates. The constructor reads the
 * parameters by position. BuildMatrices either marks the set as a null transform or caches the
 * rotation, translation and scale. Forward and Reverse apply that cached state, and a null
 * transform returns the input object unchanged in both directions.
 */
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.MatPack;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using Parameter = ElleVo.Geodetics.Parameter;


namespace ElleVo.Geodetics.Transforms
{
    public class TimeSpecificPositionVectorTransformGeocentric : CoordinateOperationMethod
    {
        /// <summary>
        /// When true, Forward and Reverse skip all matrix work, so the matrix fields can remain
        /// null.
        /// </summary>
        private bool isNullTransform = false;
        private Matrix fwdRotation;
        private Matrix fwdTranslation;
        private Matrix revRotation;
        private Matrix revTranslation;
        /// <summary>
        /// Scale difference in ppm, used as 1 ± dsPrime·1e-6.
        /// </summary>
        private double dsPrime;

        public TimeSpecificPositionVectorTransformGeocentric(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
            : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = epsgCoordOpMethod.coord_op_method_code;

            foreach (Parameter param in ParameterList)
            {
            }

            // Indices 0–7 are read without checking the list length, so every one of the first
            // eight parameters needs a value and a unit code.
            Dx = Length.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
            Dy = Length.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
            Dz = Length.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);
            Rx = Angle.FromEpsgUom(ParameterList[3].parameter_value.Value, ParameterList[3].uom_code.Value);
            Ry = Angle.FromEpsgUom(ParameterList[4].parameter_value.Value, ParameterList[4].uom_code.Value);
            Rz = Angle.FromEpsgUom(ParameterList[5].parameter_value.Value, ParameterList[5].uom_code.Value);
            Ds = Scale.FromEpsgUom(ParameterList[6].parameter_value.Value, ParameterList[6].uom_code.Value);
            // Stored as a plain number; it does not enter the matrices.
            ReferenceEpoch = ParameterList[7].parameter_value.Value;

            // Must run last, after all seven parameters are set, because it reads them to decide
            // on a null transform.
            BuildMatrices();

        }

        public Length Dx { get; internal set; }
        public Length Dy { get; internal set; }
        public Length Dz { get; internal set; }
        public Angle Rx { get; internal set; }
        public Angle Ry { get; internal set; }
        public Angle Rz { get; internal set; }
        public Scale Ds { get; internal set; }
        public double ReferenceEpoch { get; internal set; }

        /// <summary>
        /// The zero test compares against the Empty values of Length and Angle and against 0 ppm.
        /// </summary>
        private void BuildMatrices()
        {
            // Scale is part of this test, so a scale-only parameter set is still applied.
            if (this.Dx == Length.Empty && this.Dy == Length.Empty && this.Dz == Length.Empty && this.Rx == Angle.Empty && this.Ry == Angle.Empty && this.Rz == Angle.Empty && this.Ds.PPM == 0)
            {
                // in the case of a null transform, there is no conformal transformation to be applied and the coordinates are not impacted
                isNullTransform = true;
                return;
            }

            double Dx = this.Dx.Metres;
            double Dy = this.Dy.Metres;
            double Dz = this.Dz.Metres;
            double Rx = this.Rx.Radians;
            double Ry = this.Ry.Radians;
            double Rz = this.Rz.Radians;
            dsPrime = this.Ds.PPM;

            // Position vector form: −Rz at row 0, column 1, the opposite signs from the coordinate
            // frame rotation class.
            fwdRotation = new Matrix(3, 3, 1) { [0, 1] = -Rz, [0, 2] = Ry, [1, 0] = Rz, [1, 2] = -Rx, [2, 0] = -Ry, [2, 1] = Rx };

            // Transpose of the forward matrix, its inverse to first order for small angles.
            revRotation = new Matrix(3, 3, 1) { [0, 1] = Rz, [0, 2] = -Ry, [1, 0] = -Rz, [1, 2] = Rx, [2, 0] = Ry, [2, 1] = -Rx };

            // The reverse translation is the forward one negated.
            fwdTranslation = new Matrix(3, 1) { [0, 0] = Dx, [1, 0] = Dy, [2, 0] = Dz };
            revTranslation = new Matrix(3, 1) { [0, 0] = -Dx, [1, 0] = -Dy, [2, 0] = -Dz };
        }

        /// <summary>
        /// Computes X' = R·X·(1 + ds·1e-6) + T. For example, with Rz = 1e-6 rad and input (0,
        /// 6,000,000, 0), row 0 gives X' = −Rz·Y = −6 m before scale and translation.
        /// </summary>
        public override Coordinate Forward(Coordinate value)
        {
            if (isNullTransform)
                return value;

            Geocentric geocentric = value as Geocentric;
            Matrix cGeoc = new Matrix(3, 1);
            cGeoc[0, 0] = geocentric.X.Metres;
            cGeoc[1, 0] = geocentric.Y.Metres;
            cGeoc[2, 0] = geocentric.Z.Metres;

            Matrix result = fwdRotation * cGeoc * (1 + (dsPrime) * 1e-6) + fwdTranslation;

            return new Geocentric
            {
                X = Length.FromMetres(result[0, 0]),
                Y = Length.FromMetres(result[1, 0]),
                Z = Length.FromMetres(result[2, 0])
            }; 
        }

        /// <summary>
        /// Mirrors Forward with the transposed rotation, the factor 1 − ds·1e-6 and the negated
        /// translation; a null transform returns its input instance.
        /// </summary>
        public override Coordinate Reverse(Coordinate value)
        {
            if (isNullTransform)
                return value;

            Geocentric geocentric = value as Geocentric;
            Matrix cGeoc = new Matrix(3, 1);
            cGeoc[0, 0] = geocentric.X.Metres;
            cGeoc[1, 0] = geocentric.Y.Metres;
            cGeoc[2, 0] = geocentric.Z.Metres;

            Matrix result = revRotation * cGeoc * (1 - (dsPrime) * 1e-6) + revTranslation;

            return new Geocentric
            {
                X = Length.FromMetres(result[0, 0]),
                Y = Length.FromMetres(result[1, 0]),
                Z = Length.FromMetres(result[2, 0])
            }; 
        }
    }
}
