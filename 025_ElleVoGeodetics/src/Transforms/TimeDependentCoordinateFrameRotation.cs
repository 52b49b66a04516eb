/*
 * Transforms geocentric X, Y, Z coordinates between two reference frames using three translations,
 * three small rotations and a scale difference, each of which also changes linearly with time.
 * Parameters come either from a stored list of fifteen values, read by position and converted to
 * typed quantities, or from zero defaults that are then written back into that list. BuildMatrices
 * folds the rates into values for the current epoch and caches rotation and translation matrices
 * plus a scale in parts per million. Forward and Reverse only read that cache. Setting
 * CurrentEpoch to a new value rebuilds the cache, so parameters and epoch must both be in place
 * before points are converted.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.MatPack;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using ElleVo.Geodetics.Conversions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Geodetics.Transforms
{
    /// <summary>
    /// Implementation of 1056 - Time-dependent Coordinate Frame Rotation (geocentric domain)
    /// </summary>
    /// <remarks>
    /// Time-dependent (using speeds).  Epoch of validity t0
    /// One-way (no inverse op) - requires epoch to be passed. 
    /// Support 3D cartesian (geocentric) coordinates
    /// Two dimensional variants handled outside this class
    /// Implement time-dependent case only.
    /// </remarks>

    public class TimeDependentCoordinateFrameRotation : CoordinateOperationMethod, ITimeDependentOperationMethod
    {
        // attributes for calculation efficiency
        private Matrix fwdRotation;
        /// <summary>
        /// Cached 3x1 column of translations in metres at the current epoch, added after rotation
        /// and scaling in Forward.
        /// </summary>
        private Matrix fwdTranslation;

        /// <summary>
        /// Rotation matrix with every angle negated, which makes it the transpose of fwdRotation;
        /// used by Reverse.
        /// </summary>
        private Matrix revRotation;
        /// <summary>
        /// Negated translations, added last in Reverse.
        /// </summary>
        private Matrix revTranslation;
        /// <summary>
        /// Scale difference at the current epoch in parts per million; Forward multiplies by 1 +
        /// dsPrime·1e-6 and Reverse by 1 − dsPrime·1e-6.
        /// </summary>
        private double dsPrime;
        /// <summary>
        /// Backing value for CurrentEpoch as a decimal year; the setter compares against it by
        /// exact equality to decide whether to rebuild.
        /// </summary>
        private double currentEpoch;


        /// <summary>
        /// Constructor for instantiation from transform form ticks
        /// Use this to build new transfrom method  
        /// </summary>
        /// <param name="coordOpCode"></param>
        public TimeDependentCoordinateFrameRotation(int coordOpCode)
        {
            // Defaults: every translation, rotation, scale and rate starts at zero in fixed units,
            // so with these values the operation leaves points unchanged.
            coord_op_method_code = 1056;
            Dx = Length.FromEpsgUom(0.0, 1025);
            Dy = Length.FromEpsgUom(0.0, 1025);
            Dz = Length.FromEpsgUom(0.0, 1025);
            Rx = Angle.FromEpsgUom(0.0, AngleUoMCode.MilliArcSecond);
            Ry = Angle.FromEpsgUom(0.0, AngleUoMCode.MilliArcSecond);
            Rz = Angle.FromEpsgUom(0.0, AngleUoMCode.MilliArcSecond);
            Ds = new Scale(0.0, ScaleUnit.PartsPerMillion);
            // Translation rates default to millimetres per year; BuildMatrices converts them to
            // metres per year before multiplying by elapsed years.
            DxT = new Speed(0.0, SpeedUnit.MMPYR);
            DyT = new Speed(0.0, SpeedUnit.MMPYR);
            DzT = new Speed(0.0, SpeedUnit.MMPYR);
            // Rotation rates are created per year; BuildMatrices reads their Radians and
            // multiplies by elapsed years.
            RxT = Angle.FromEpsgUom(0.0, AngleUoMCode.MilliArcSecondsPerYear);
            RyT = Angle.FromEpsgUom(0.0, AngleUoMCode.MilliArcSecondsPerYear);
            RzT = Angle.FromEpsgUom(0.0, AngleUoMCode.MilliArcSecondsPerYear);
            DsT = new Scale(0.0, ScaleUnit.PartsPerMillion);
            // Default reference epoch from which BuildMatrices measures elapsed time.
            ReferenceEpoch = 2016.0;
            // Writes the defaults into ParameterList so the stored form matches the properties
            // from the start.
            UpdateParametersFromProperties(coordOpCode);

        }


        /// <summary>
        /// Constructor for instantiation from database
        /// Use this when loading existing parameters from database
        /// </summary>
        /// <param name="epsgCoordOpMethod"></param>
        /// <param name="coordOperation"></param>
        public TimeDependentCoordinateFrameRotation(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
            : base(epsgCoordOpMethod, coordOperation)
        {
            // Fixed method code for the geocentric variant; subclass constructors run after this
            // one and overwrite it.
            coord_op_method_code = 1056;

            // Current epoch defaults to the local date as a decimal year, e.g. day 73 of 2024
            // gives 2024 + 73/365 ≈ 2024.2. It is assigned through the property setter, which also
            // calls BuildMatrices.
            var tmp = DateTime.Now;
            CurrentEpoch = tmp.Year + tmp.DayOfYear / 365.0;

            // Reads the fifteen stored parameters into the typed properties, then rebuilds the
            // cached matrices using the epoch set above.
            UpdatePropertiesFromParameters();
        }


        /// <summary>
        /// Use this when the parameter values isn't null but doesn't have values assigned
        /// This method will construct values for the parameters
        /// </summary>
        private void UpdatePropertiesFromParameters()
        {


            // Parameters are read by position, so the list must hold exactly fifteen entries in
            // the order UpdateParametersFromProperties writes them; any other count throws before
            // any property changes.
            if (ParameterList.Count != 15)
            {
                throw new InvalidOperationException("1056 requires 15 parameters");
            }

            // Each value and unit code is a nullable read through .Value, which throws
            // InvalidOperationException if either is missing. The stored unit code drives the
            // conversion, so stored values may be in any unit the From methods accept.
            Dx = Length.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
            Dy = Length.FromEpsgUom(ParameterList[1].parameter_value.Value, ParameterList[1].uom_code.Value);
            Dz = Length.FromEpsgUom(ParameterList[2].parameter_value.Value, ParameterList[2].uom_code.Value);
            Rx = Angle.FromEpsgUom(ParameterList[3].parameter_value.Value, ParameterList[3].uom_code.Value);
            Ry = Angle.FromEpsgUom(ParameterList[4].parameter_value.Value, ParameterList[4].uom_code.Value);
            Rz = Angle.FromEpsgUom(ParameterList[5].parameter_value.Value, ParameterList[5].uom_code.Value);
            // Scale goes through its own unit code, so a value written in parts per billion is
            // read back as the same scale.
            Ds = Scale.FromEpsgUom(ParameterList[6].parameter_value.Value, ParameterList[6].uom_code.Value);
            DxT = Speed.FromEpsgUom(ParameterList[7].parameter_value.Value, ParameterList[7].uom_code.Value);
            DyT = Speed.FromEpsgUom(ParameterList[8].parameter_value.Value, ParameterList[8].uom_code.Value);
            DzT = Speed.FromEpsgUom(ParameterList[9].parameter_value.Value, ParameterList[9].uom_code.Value);
            RxT = Angle.FromEpsgUom(ParameterList[10].parameter_value.Value, ParameterList[10].uom_code.Value);
            RyT = Angle.FromEpsgUom(ParameterList[11].parameter_value.Value, ParameterList[11].uom_code.Value);
            RzT = Angle.FromEpsgUom(ParameterList[12].parameter_value.Value, ParameterList[12].uom_code.Value);
            DsT = Scale.FromEpsgUom(ParameterList[13].parameter_value.Value, ParameterList[13].uom_code.Value);
            // The reference epoch is taken as a plain number of years, with no unit conversion.
            ReferenceEpoch = ParameterList[14].parameter_value.Value;

            // Refresh the cache so Forward and Reverse use the values just read.
            BuildMatrices();
        }



        /// <summary>
        /// Build the matrices used for forward and reverse transformation based on current epoch
        /// Separate method in case we should need to build when epoch changes
        /// </summary>
        private void BuildMatrices()
        {
            // Elapsed decimal years from the reference epoch to the current epoch; negative when
            // the current epoch is earlier, which applies the rates backwards.
            double dt = this.CurrentEpoch - this.ReferenceEpoch;
            // Each translation is its reference value plus rate × elapsed time, all in metres.
            // Example: Dx = 0.01 m, DxT = 1 mm/yr and epochs 2020.5 and 2016.0 give dt = 4.5 and
            // dx = 0.01 + 0.001 × 4.5 = 0.0145 m.
            double dx = this.Dx.Metres + this.DxT.ToUnitType(SpeedUnit.MPYR).Value * dt;
            double dy = this.Dy.Metres + this.DyT.ToUnitType(SpeedUnit.MPYR).Value * dt;
            double dz = this.Dz.Metres + this.DzT.ToUnitType(SpeedUnit.MPYR).Value * dt;
            // Rotations are extrapolated the same linear way and end up in radians, which is what
            // the matrices below take.
            double rx = this.Rx.Radians + this.RxT.Radians * dt;
            double ry = this.Ry.Radians + this.RyT.Radians * dt;
            double rz = this.Rz.Radians + this.RzT.Radians * dt;
            // Scale stays in parts per million here; Forward and Reverse apply the 1e-6 factor.
            this.dsPrime = this.Ds.PPM + this.DsT.PPM * dt;

            // Linearised rotation: the diagonal holds 1.0, and all six off-diagonal entries are
            // set explicitly to ±rx, ±ry or ±rz. The angles enter directly, without sines or
            // cosines.
            this.fwdRotation = new Matrix(3, 3, 1.0) { [0, 1] = rz, [0, 2] = -ry, [1, 0] = -rz, [1, 2] = rx, [2, 0] = ry, [2, 1] = -rx };
            // Same layout with every angle's sign flipped, giving the transpose of the forward
            // matrix.
            this.revRotation = new Matrix(3, 3, 1.0) { [0, 1] = -rz, [0, 2] = ry, [1, 0] = rz, [1, 2] = -rx, [2, 0] = -ry, [2, 1] = rx };
            // Translations are 3x1 columns so they can be added directly to the rotated 3x1 point;
            // the reverse column holds the negated values.
            this.fwdTranslation = new Matrix(3, 1) { [0, 0] = dx, [1, 0] = dy, [2, 0] = dz };
            this.revTranslation = new Matrix(3, 1) { [0, 0] = -dx, [1, 0] = -dy, [2, 0] = -dz };
        }



        /// <summary>
        /// Method to create the parameters based on the relevant properties
        /// </summary>
        /// <param name="coordOpCode"></param>
        public override void UpdateParametersFromProperties(int coordOpCode)
        {
            // Rebuilds the list from scratch in the fixed order that
            // UpdatePropertiesFromParameters reads back by index; the sequence numbers 1 to 15
            // passed to each Parameter follow the same order.
            ParameterList.Clear();

            // Translations keep the value and unit each Length already carries, with the unit's
            // EPSG code looked up through LengthUnits.
            ParameterList.Add(new Parameter(ParameterCodeConstants.XAxisTranslation, coord_op_method_code, coordOpCode,
                Dx.Value, LengthUnits.GetUnit(Dx.Units).EpsgCode.Value, "X-axis translation", 1, "Yes"));
            ParameterList.Add(new Parameter(ParameterCodeConstants.YAxisTranslation, coord_op_method_code, coordOpCode,
                Dy.Value, LengthUnits.GetUnit(Dy.Units).EpsgCode.Value, "Y-axis translation", 2, "Yes"));
            ParameterList.Add(new Parameter(ParameterCodeConstants.ZAxisTranslation, coord_op_method_code, coordOpCode,
                Dz.Value, LengthUnits.GetUnit(Dz.Units).EpsgCode.Value, "Z-axis translation", 3, "Yes"));
            // Rotations are written as milliarc-second totals with a fixed unit code, whatever
            // unit the Angle was created in.
            ParameterList.Add(new Parameter(ParameterCodeConstants.XAxisRotation, coord_op_method_code, coordOpCode,
                Rx.TotalMilliArcSecond, 1031, "X-axis rotation", 4, "Yes"));
            ParameterList.Add(new Parameter(ParameterCodeConstants.YAxisRotation, coord_op_method_code, coordOpCode,
                Ry.TotalMilliArcSecond, 1031, "Y-axis rotation", 5, "Yes"));
            ParameterList.Add(new Parameter(ParameterCodeConstants.ZAxisRotation, coord_op_method_code, coordOpCode,
                Rz.TotalMilliArcSecond, 1031, "Z-axis rotation", 6, "Yes"));
            // Scale is written in parts per billion, e.g. 0.5 ppm is stored as 500 with the
            // parts-per-billion unit code.
            ParameterList.Add(new Parameter(ParameterCodeConstants.ScaleDifference, coord_op_method_code, coordOpCode,
                Ds.PPB, ScaleUnits.EpsgUomPartsPerBillion, "Scale difference", 7, "Yes"));
            // Translation rates are converted to millimetres per year before writing and paired
            // with a fixed unit code.
            ParameterList.Add(new Parameter(ParameterCodeConstants.RateOfChangeOfXAxisTranslation, coord_op_method_code, coordOpCode,
                DxT.ToUnitType(SpeedUnit.MMPYR).Value, 1027, "Rate of change of X-axis translation", 8, "Yes"));
            ParameterList.Add(new Parameter(ParameterCodeConstants.RateOfChangeOfYAxisTranslation, coord_op_method_code, coordOpCode,
                DyT.ToUnitType(SpeedUnit.MMPYR).Value, 1027, "Rate of change of Y-axis translation", 9, "Yes"));
            ParameterList.Add(new Parameter(ParameterCodeConstants.RateOfChangeOfZAxisTranslation, coord_op_method_code, coordOpCode,
                DzT.ToUnitType(SpeedUnit.MMPYR).Value, 1027, "Rate of change of Z-axis translation", 10, "Yes"));
            // Rotation rates are written as milliarc-second totals with their own fixed unit code.
            ParameterList.Add(new Parameter(ParameterCodeConstants.RateOfChangeOfXAxisRotation, coord_op_method_code, coordOpCode,
                RxT.TotalMilliArcSecond, 1032, "Rate of change of X-axis rotation", 11, "Yes"));
            ParameterList.Add(new Parameter(ParameterCodeConstants.RateOfChangeOfYAxisRotation, coord_op_method_code, coordOpCode,
                RyT.TotalMilliArcSecond, 1032, "Rate of change of Y-axis rotation", 12, "Yes"));
            ParameterList.Add(new Parameter(ParameterCodeConstants.RateOfChangeOfZAxisRotation, coord_op_method_code, coordOpCode,
                RzT.TotalMilliArcSecond, 1032, "Rate of change of Z-axis rotation", 13, "Yes"));
            // Scale rate is written in parts per billion with the per-year unit code.
            ParameterList.Add(new Parameter(ParameterCodeConstants.RateOfChangeOfScaleDifference, coord_op_method_code, coordOpCode,
                DsT.PPB, ScaleUnits.EpsgUomPartsPerBillionPerYear, "Rate of change of scale difference", 14, "Yes"));
            // The reference epoch is the only entry passed "No" instead of "Yes" as the last
            // argument.
            ParameterList.Add(new Parameter(ParameterCodeConstants.TimeReference, coord_op_method_code, coordOpCode,
                ReferenceEpoch, TimeUnits.EpsgUomYear, "Time reference", 15, "No"));
        }



        /// <summary>
        /// Returns an enumeral list of epsg param values from the current instance
        /// </summary>
        /// <param name="coordOpCode"></param>
        /// <returns></returns>
        public override IEnumerable<epsg_coordoperationparamvalue> GetEpsgParamValues(int coordOpCode)
        {
            // Builds a fresh list of fifteen records in the same order, with the same parameter
            // codes, as UpdateParametersFromProperties, and leaves ParameterList untouched. Unlike
            // that method, it emits translation rates in their own unit with the code from
            // EpsgUomCode() instead of converting them to millimetres per year.
            List<epsg_coordoperationparamvalue> retval = new List<epsg_coordoperationparamvalue>()
            {
                new epsg_coordoperationparamvalue()
                {
                    // Every record carries the caller's operation code and this instance's method
                    // code, so subclasses emit their own method code.
                    coord_op_code = coordOpCode,
                    coord_op_method_code = this.coord_op_method_code,
                    parameter_code = ParameterCodeConstants.XAxisTranslation,
                    parameter_value = Dx.Value,
                    uom_code = LengthUnits.GetUnit(Dx.Units).EpsgCode
                },
                new epsg_coordoperationparamvalue()
                {
                    coord_op_code = coordOpCode,
                    coord_op_method_code = this.coord_op_method_code,
                    parameter_code = ParameterCodeConstants.YAxisTranslation,
                    parameter_value = Dy.Value,
                    uom_code = LengthUnits.GetUnit(Dy.Units).EpsgCode
                },
                new epsg_coordoperationparamvalue()
                {
                    coord_op_code = coordOpCode,
                    coord_op_method_code = this.coord_op_method_code,
                    parameter_code = ParameterCodeConstants.ZAxisTranslation,
                    parameter_value = Dz.Value,
                    uom_code = LengthUnits.GetUnit(Dz.Units).EpsgCode
                },
                new epsg_coordoperationparamvalue()
                {
                    coord_op_code = coordOpCode,
                    coord_op_method_code = this.coord_op_method_code,
                    parameter_code = ParameterCodeConstants.XAxisRotation,
                    parameter_value = Rx.TotalMilliArcSecond,
                    uom_code = 1031
                },
                new epsg_coordoperationparamvalue()
                {
                    coord_op_code = coordOpCode,
                    coord_op_method_code = this.coord_op_method_code,
                    parameter_code = ParameterCodeConstants.YAxisRotation,
                    parameter_value = Ry.TotalMilliArcSecond,
                    uom_code = 1031
                },
                new epsg_coordoperationparamvalue()
                {
                    coord_op_code = coordOpCode,
                    coord_op_method_code = this.coord_op_method_code,
                    parameter_code = ParameterCodeConstants.ZAxisRotation,
                    parameter_value = Rz.TotalMilliArcSecond,
                    uom_code = 1031
                },
                new epsg_coordoperationparamvalue()
                {
                    coord_op_code = coordOpCode,
                    coord_op_method_code = this.coord_op_method_code,
                    parameter_code = ParameterCodeConstants.ScaleDifference,
                    parameter_value = Ds.PPB,
                    uom_code = ScaleUnits.EpsgUomPartsPerBillion
                },
                new epsg_coordoperationparamvalue()
                {
                    coord_op_code = coordOpCode,
                    coord_op_method_code = this.coord_op_method_code,
                    parameter_code = ParameterCodeConstants.RateOfChangeOfXAxisTranslation,
                    parameter_value = DxT.Value,
                    uom_code = DxT.EpsgUomCode()
                },
                new epsg_coordoperationparamvalue()
                {
                    coord_op_code = coordOpCode,
                    coord_op_method_code = this.coord_op_method_code,
                    parameter_code = ParameterCodeConstants.RateOfChangeOfYAxisTranslation,
                    parameter_value = DyT.Value,
                    uom_code = DyT.EpsgUomCode()
                },
                new epsg_coordoperationparamvalue()
                {
                    coord_op_code = coordOpCode,
                    coord_op_method_code = this.coord_op_method_code,
                    parameter_code = ParameterCodeConstants.RateOfChangeOfZAxisTranslation,
                    parameter_value = DzT.Value,
                    uom_code = DzT.EpsgUomCode()
                },
                new epsg_coordoperationparamvalue()
                {
                    coord_op_code = coordOpCode,
                    coord_op_method_code = this.coord_op_method_code,
                    parameter_code = ParameterCodeConstants.RateOfChangeOfXAxisRotation,
                    parameter_value = RxT.TotalMilliArcSecond,
                    uom_code = 1032
                },
                new epsg_coordoperationparamvalue()
                {
                    coord_op_code = coordOpCode,
                    coord_op_method_code = this.coord_op_method_code,
                    parameter_code = ParameterCodeConstants.RateOfChangeOfYAxisRotation,
                    parameter_value = RyT.TotalMilliArcSecond,
                    uom_code = 1032
                },
                new epsg_coordoperationparamvalue()
                {
                    coord_op_code = coordOpCode,
                    coord_op_method_code = this.coord_op_method_code,
                    parameter_code = ParameterCodeConstants.RateOfChangeOfZAxisRotation,
                    parameter_value = RzT.TotalMilliArcSecond,
                    uom_code = 1032
                },
                new epsg_coordoperationparamvalue()
                {
                    coord_op_code = coordOpCode,
                    coord_op_method_code = this.coord_op_method_code,
                    parameter_code = ParameterCodeConstants.RateOfChangeOfScaleDifference,
                    parameter_value = DsT.PPB,
                    uom_code = ScaleUnits.EpsgUomPartsPerBillionPerYear
                },
                new epsg_coordoperationparamvalue()
                {
                    coord_op_code = coordOpCode,
                    coord_op_method_code = this.coord_op_method_code,
                    parameter_code = ParameterCodeConstants.TimeReference,
                    parameter_value = ReferenceEpoch,
                    uom_code = TimeUnits.EpsgUomYear
                },
            };

            // A new list is built on each call, so callers can change it without affecting this
            // instance.
            return retval;
        }


        #region Properties

        /// <summary>
        /// X-axis translation
        /// </summary>
        public Length Dx { get; internal set; }
        /// <summary>
        /// Y-axis translation
        /// </summary>
        public Length Dy { get; internal set; }
        /// <summary>
        /// Z-axis translation
        /// </summary>
        public Length Dz { get; internal set; }
        /// <summary>
        /// X-axis rotation
        /// </summary>
        public Angle Rx { get; internal set; }
        /// <summary>
        /// Y-axis rotation
        /// </summary>
        public Angle Ry { get; internal set; }
        /// <summary>
        /// Z-axis rotation
        /// </summary>
        public Angle Rz { get; internal set; }
        /// <summary>
        /// Scale difference
        /// </summary>
        public Scale Ds { get; internal set; }
        /// <summary>
        /// Rate of change of X-axis translation
        /// </summary>
        public Speed DxT { get; internal set; }
        /// <summary>
        /// Rate of change of Y-axis translation
        /// </summary>
        public Speed DyT { get; internal set; }
        /// <summary>
        /// Rate of change of Z-axis translation
        /// </summary>
        public Speed DzT { get; internal set; }
        /// <summary>
        /// Rate of change of X-axis rotation
        /// </summary>
        public Angle RxT { get; internal set; }
        /// <summary>
        /// Rate of change of Y-axis rotation
        /// </summary>
        public Angle RyT { get; internal set; }
        /// <summary>
        /// Rate of change of Z-axis rotation
        /// </summary>
        public Angle RzT { get; internal set; }
        /// <summary>
        /// Rate of change of scale difference
        /// </summary>
        public Scale DsT { get; internal set; }
        /// <summary>
        /// Reference epoch of the transformation (year AD CE)
        /// </summary>
        public double ReferenceEpoch { get; internal set; }
        /// <summary>
        /// Gets/Sets current epoch - transformations must be updated after setting value
        /// </summary>
        public double CurrentEpoch
        {
            get
            {
                return currentEpoch;
            }
            set
            {
                // Assigning an equal value skips the rebuild; the comparison is exact on doubles.
                if (currentEpoch == value)
                    return;

                // Store the value before rebuilding, because BuildMatrices reads CurrentEpoch.
                currentEpoch = value;

                // Only the epoch triggers a rebuild here; changing the parameter properties on
                // their own leaves the cached matrices at their last computed values.
                BuildMatrices();
            }
        }

        #endregion Properties


        #region Section for point conversions

        /// <summary>
        /// Converts source coordinate to target coordinate (ie. crs1 -> crs2)
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override Coordinate Forward(Coordinate value)
        {
            // Input must be Geocentric; any other type makes pt null and the next statement throws
            // NullReferenceException.
            Geocentric pt = value as Geocentric;
            // Point as a 3x1 column in metres, to match the cached matrices.
            Matrix xyz = new Matrix(3, 1)
            {
                [0, 0] = pt.X.Metres,
                [1, 0] = pt.Y.Metres,
                [2, 0] = pt.Z.Metres
            };

            // X' = R·X·(1 + ds·1e-6) + T, using the values fixed at the last BuildMatrices call.
            // Example: with all rotations and translations zero and ds = 2 ppm, X = 6 378 000 m
            // becomes 6 378 012.756 m.
            Matrix retval = fwdRotation * xyz * (1.0 + dsPrime * 1e-6) + fwdTranslation;

            // Result is a new Geocentric in metres; the input point is only read.
            return new Geocentric()
            {
                X = Length.FromMetres(retval[0, 0]),
                Y = Length.FromMetres(retval[1, 0]),
                Z = Length.FromMetres(retval[2, 0])
            };
        }


        /// <summary>
        /// Converts target coordinate to source coordinate (ie. crs2 -> crs1)
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override Coordinate Reverse(Coordinate value)
        {
            // Same input-type requirement as Forward.
            Geocentric pt = value as Geocentric;
            Matrix xyz = new Matrix(3, 1)
            {
                [0, 0] = pt.X.Metres,
                [1, 0] = pt.Y.Metres,
                [2, 0] = pt.Z.Metres
            };

            // Applies the transposed rotation, the opposite scale sign and the negated
            // translation. Rotation and scale act on the incoming point before the translation is
            // removed, so this undoes Forward to first order in the small parameters.
            Matrix retval = revRotation * xyz * (1.0 - dsPrime * 1e-6) + revTranslation;

            return new Geocentric()
            {
                X = Length.FromMetres(retval[0, 0]),
                Y = Length.FromMetres(retval[1, 0]),
                Z = Length.FromMetres(retval[2, 0])
            };
        }
        #endregion Section for point conversions
    }
}
