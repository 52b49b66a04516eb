/*
 * Applies a 15-parameter time-dependent Helmert transformation to geocentric X/Y/Z coordinates,
 * using the position vector sign convention. The constructor reads seven base parameters, their
 * seven yearly rates and a reference epoch. BuildMatrices then carries these forward to
 * CurrentEpoch and caches the rotation, translation and scale. Forward and Reverse only read that
 * cached state, so CurrentEpoch must be set before converting coordinates for a different epoch;
 * setting it triggers the rebuild. The geographic 2D and 3D subclasses reuse Forward and Reverse
 * after converting their input to geocentric.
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
    public class TimeDependentPositionVectorTransformationGeocentric : CoordinateOperationMethod, ITimeDependentOperationMethod
    {
        /// <summary>
        /// These fields hold the state for one epoch, built by BuildMatrices; Forward and Reverse
        /// read them and never recompute from the parameters.
        /// </summary>
        private Matrix fwdRotation;
        private Matrix fwdTranslation;
        private Matrix revRotation;
        private Matrix revTranslation;
        /// <summary>
        /// Scale difference in parts per million at the current epoch; Forward multiplies by 1 +
        /// dsPrime·1e-6.
        /// </summary>
        private double dsPrime;
        /// <summary>
        /// Decimal year at which the transformation is evaluated; it is changed through
        /// CurrentEpoch so the matrices stay in step with it.
        /// </summary>
        private double currentEpoch;

        public TimeDependentPositionVectorTransformationGeocentric(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
            : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = epsgCoordOpMethod.coord_op_method_code;

            var now = DateTime.Now;
            // Defaults the epoch to today as a decimal year: day 73 of year Y gives Y + 73/365,
            // about Y + 0.2.
            this.currentEpoch = now.Year + now.DayOfYear / 365d;

            foreach (Parameter param in ParameterList)
            {
            }

            // Parameters are read by fixed position, not by code. Indices 0–6 are the
            // translations, rotations and scale, 7–13 their yearly rates, and 14 the reference
            // epoch. Each value is converted from its EPSG unit of measure, so the list needs at
            // least 15 entries with values and unit codes.
            Dx = Length.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
            Dy = Length.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
            Dz = Length.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);
            Rx = Angle.FromEpsgUom(ParameterList[3].parameter_value.Value, ParameterList[3].uom_code.Value);
            Ry = Angle.FromEpsgUom(ParameterList[4].parameter_value.Value, ParameterList[4].uom_code.Value);
            Rz = Angle.FromEpsgUom(ParameterList[5].parameter_value.Value, ParameterList[5].uom_code.Value);
            Ds = Scale.FromEpsgUom(ParameterList[6].parameter_value.Value, ParameterList[6].uom_code.Value);
            DxT = Speed.FromEpsgUom(ParameterList[7].parameter_value.Value, ParameterList[7].uom_code.Value);
            DyT = Speed.FromEpsgUom(ParameterList[8].parameter_value.Value, ParameterList[8].uom_code.Value);
            DzT = Speed.FromEpsgUom(ParameterList[9].parameter_value.Value, ParameterList[9].uom_code.Value);
            RxT = Angle.FromEpsgUom(ParameterList[10].parameter_value.Value, ParameterList[10].uom_code.Value);
            RyT = Angle.FromEpsgUom(ParameterList[11].parameter_value.Value, ParameterList[11].uom_code.Value);
            RzT = Angle.FromEpsgUom(ParameterList[12].parameter_value.Value, ParameterList[12].uom_code.Value);
            DsT = Scale.FromEpsgUom(ParameterList[13].parameter_value.Value, ParameterList[13].uom_code.Value);
            // Taken as a raw decimal year; its unit code is not applied.
            ReferenceEpoch = ParameterList[14].parameter_value.Value;


            // Builds the matrices for the default epoch so the object can convert coordinates
            // straight after construction.
            BuildMatrices();

        }

        public Length Dx { get; internal set; }
        public Length Dy { get; internal set; }
        public Length Dz { get; internal set; }
        public Angle Rx { get; internal set; }
        public Angle Ry { get; internal set; }
        public Angle Rz { get; internal set; }
        public Scale Ds { get; internal set; }
        public Speed DxT { get; internal set; }
        public Speed DyT { get; internal set; }
        public Speed DzT { get; internal set; }
        public Angle RxT { get; internal set; }
        public Angle RyT { get; internal set; }
        public Angle RzT { get; internal set; }
        public Scale DsT { get; internal set; }
        public double ReferenceEpoch { get; internal set; }
        /// <summary>
        /// Setting a new value rebuilds every cached matrix; setting the value it already holds
        /// skips the rebuild.
        /// </summary>
        public double CurrentEpoch
        {
            get
            {
                return currentEpoch;
            }
            set
            {
                if (currentEpoch == value)
                    return;

                currentEpoch = value;
                BuildMatrices();
            }
        }

        /// <summary>
        /// Carries each parameter linearly to CurrentEpoch. For example, with deltaT = 10.5 years,
        /// Dx = 0.1 m and a rate of 0.002 m/yr become 0.1 + 0.021 = 0.121 m.
        /// </summary>
        private void BuildMatrices()
        {
            double deltaT = CurrentEpoch - ReferenceEpoch;  // Number of years since the epoch of the transformation (CurrentEpoch in decimal years)
            double Dx = this.Dx.Metres;
            double fwdDx = Dx + DxT.ToUnitType(SpeedUnit.MetresPerYear).Value * deltaT;

            double Dy = this.Dy.Metres;
            double fwdDy = Dy + DyT.ToUnitType(SpeedUnit.MetresPerYear).Value * deltaT;

            double Dz = this.Dz.Metres;
            double fwdDz = Dz + DzT.ToUnitType(SpeedUnit.MetresPerYear).Value * deltaT;

            // Rotations and their yearly rates are combined in radians; the scale and its rate are
            // combined in ppm.
            double Rx = this.Rx.Radians + RxT.Radians * deltaT;
            double Ry = this.Ry.Radians + RyT.Radians * deltaT;
            double Rz = this.Rz.Radians + RzT.Radians * deltaT;
            dsPrime = this.Ds.PPM + DsT.PPM * deltaT;

            // Position vector form: every off-diagonal entry is set here, leaving the diagonal at
            // the constructor's 1, with the small-angle terms placed so that row 0 holds −Rz and
            // +Ry.
            fwdRotation = new Matrix(3, 3, 1) { [0, 1] = -Rz, [0, 2] = Ry, [1, 0] = Rz, [1, 2] = -Rx, [2, 0] = -Ry, [2, 1] = Rx };

            // Same terms with their signs flipped, i.e. the transpose of the forward matrix, which
            // for small angles is its inverse to first order.
            revRotation = new Matrix(3, 3, 1) { [0, 1] = Rz, [0, 2] = -Ry, [1, 0] = -Rz, [1, 2] = Rx, [2, 0] = Ry, [2, 1] = -Rx };

            fwdTranslation = new Matrix(3, 1) { [0, 0] = fwdDx, [1, 0] = fwdDy, [2, 0] = fwdDz };
            // The reverse translation is the forward one negated.
            revTranslation = new Matrix(3, 1) { [0, 0] = -fwdDx, [1, 0] = -fwdDy, [2, 0] = -fwdDz };
        }



        /// <summary>
        /// Computes X' = R·X·(1 + ds·1e-6) + T; the input must be a Geocentric. With ds = 1 ppm, a
        /// component of 6,378,137 m grows by about 6.38 m before the rotation terms and translation
        /// act.
        /// </summary>
        public override Coordinate Forward(Coordinate value)
        {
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
        /// translation, which is added after rotating and scaling.
        /// </summary>
        public override Coordinate Reverse(Coordinate value)
        {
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
