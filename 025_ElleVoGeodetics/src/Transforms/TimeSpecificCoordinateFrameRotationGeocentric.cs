/*
 * Applies a 7-parameter Helmert transformation to geocentric X/Y/Z in the coordinate frame
 * rotation sign convention, with parameters fixed at one epoch and no rates. The constructor
 * checks and reads the parameters, and BuildMatrices caches the rotation, translation and scale.
 * Forward and Reverse then apply that cached state. When every translation and rotation equals its
 * Empty value and the scale is 0 ppm, no matrices are built and both directions return the input
 * object itself.
 */
using System;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Common.Coordinates;
using ElleVo.Common.MatPack;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using Parameter = ElleVo.Geodetics.Parameter;

namespace ElleVo.Geodetics.Transforms
{
    public class TimeSpecificCoordinateFrameRotationGeocentric : CoordinateOperationMethod
    {
        /// <summary>
        /// Set by BuildMatrices when there is nothing to apply; Forward and Reverse then skip all
        /// matrix work, so the matrix fields can remain null.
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

        public TimeSpecificCoordinateFrameRotationGeocentric(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
            : base(epsgCoordOpMethod, coordOperation)
        {
            // The method code is set to a fixed value here instead of being copied from the EPSG
            // record.
            coord_op_method_code = 1066;

            UpdatePropertiesFromParameters();
        }

        private void UpdatePropertiesFromParameters()
        {
            // Exactly eight parameters are required: three translations, three rotations, scale
            // and reference epoch, read by position. Any other count throws before anything is
            // assigned.
            if (ParameterList.Count != 8)
                throw new InvalidOperationException("TimeSpecificCoordinateFrameRotationGeocentric requires 8 parameters");

            foreach (Parameter param in ParameterList)
            {
            }

            Dx = Length.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
            Dy = Length.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
            Dz = Length.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);
            Rx = Angle.FromEpsgUom(ParameterList[3].parameter_value.Value, ParameterList[3].uom_code.Value);
            Ry = Angle.FromEpsgUom(ParameterList[4].parameter_value.Value, ParameterList[4].uom_code.Value);
            Rz = Angle.FromEpsgUom(ParameterList[5].parameter_value.Value, ParameterList[5].uom_code.Value);
            Ds = Scale.FromEpsgUom(ParameterList[6].parameter_value.Value, ParameterList[6].uom_code.Value);
            // Stored as a plain number; its unit code is not read.
            ReferenceEpoch = ParameterList[7].parameter_value.Value;

            BuildMatrices();

        }

        /// <summary>
        /// Chooses between the null transform and building the matrices. It runs only from
        /// UpdatePropertiesFromParameters, so later changes through the internal setters do not
        /// rebuild anything.
        /// </summary>
        private void BuildMatrices()
        {
            // Ds is checked as well, so a scale-only parameter set with zero translations and
            // rotations is still applied.
            if (this.Dx == Length.Empty && this.Dy == Length.Empty && this.Dz == Length.Empty && this.Rx == Angle.Empty && this.Ry == Angle.Empty && this.Rz == Angle.Empty && this.Ds.PPM == 0)
            {
                // in the case of a null transform, there is no conformal transformation to be applied and the coordinates are not impacted
                isNullTransform = true;
                // All matrix fields stay unassigned on this path.
                return;
            }

            double Dx = this.Dx.Metres;
            double Dy = this.Dy.Metres;
            double Dz = this.Dz.Metres;
            double Rx = this.Rx.Radians;
            double Ry = this.Ry.Radians;
            double Rz = this.Rz.Radians;
            dsPrime = this.Ds.PPM;

            // Coordinate frame form: signs are the opposite of the position vector form, e.g. +Rz
            // at row 0, column 1, which rotates the frame rather than the point.
            fwdRotation = new Matrix(3, 3, 1) { [0, 1] = Rz, [0, 2] = -Ry, [1, 0] = -Rz, [1, 2] = Rx, [2, 0] = Ry, [2, 1] = -Rx };

            // Transpose of the forward matrix, its inverse to first order for small angles.
            revRotation = new Matrix(3, 3, 1) { [0, 1] = -Rz, [0, 2] = Ry, [1, 0] = Rz, [1, 2] = -Rx, [2, 0] = -Ry, [2, 1] = Rx };

            // The reverse translation is the forward one negated.
            fwdTranslation = new Matrix(3, 1) { [0, 0] = Dx, [1, 0] = Dy, [2, 0] = Dz };
            revTranslation = new Matrix(3, 1) { [0, 0] = -Dx, [1, 0] = -Dy, [2, 0] = -Dz };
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
        /// Returns the same instance for a null transform; otherwise computes X' = R·X·(1 +
        /// ds·1e-6) + T. With ds = −2 ppm, a component of 4,000,000 m shrinks by 8 m before
        /// rotation and translation.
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
        /// Uses the transposed rotation, the factor 1 − ds·1e-6 and the negated translation; the
        /// translation is added without being rotated back.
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
