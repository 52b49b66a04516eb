using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.MatPack;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Conversions;
using ElleVo.EPSGModel;
using System.Collections.Generic;

namespace ElleVo.Geodetics.Transforms
{
    /// <summary>
    /// Internal coordinate frame rotation implmentation.
    /// </summary>
    public class CoordinateFrameRotation : CoordinateOperationMethod
    {

        /// <summary>
        /// The four matrices are built once from the properties at construction; changing Rx..M
        /// later through the internal setters leaves Forward and Reverse using the old values until
        /// BuildMatrixes runs again.
        /// </summary>
        private Matrix fwdRotation;
        private Matrix fwdTranslation;
        private Matrix revRotation;
        private Matrix revTranslation;

        // the following are taken from the EPSG DB for code 1032: https://www.epsg-registry.org/export.htm?gml=urn:ogc:def:method:EPSG::1032
        /// <summary>
        /// rotation about x-axis.
        /// </summary>
        public Angle Rx { get; internal set; }

        /// <summary>
        /// rotation about y-axis.
        /// </summary>
        public Angle Ry { get; internal set; }

        /// <summary>
        /// rotation about z-axis.
        /// </summary>
        public Angle Rz { get; internal set; }

        /// <summary>
        /// translation along x-axis.
        /// </summary>
        public Length Dx { get; internal set; }

        /// <summary>
        /// translation along y-axis.
        /// </summary>
        public Length Dy { get; internal set; }

        /// <summary>
        /// translation along z-axis.
        /// </summary>
        public Length Dz { get; internal set; }

        /// <summary>
        /// scale difference.
        /// </summary>
        public Scale M { get; internal set; }

        /// <summary>
        /// constructor available for creating transforms when no coordinate operation instance exists from EPSG database.
        /// </summary>
        /// <param name="coordOpCode">to be used as code for the corresponding transformations (including conversions).
        /// </param>
        public CoordinateFrameRotation(int coordOpCode)
        {
            // The method code is set before the parameter list is rebuilt because every Parameter
            // record created below copies coord_op_method_code.
            this.coord_op_method_code = 1032;
            // initialize properties with zero values
            this.Dx = Length.FromMetres(0);
            this.Dy = Length.FromMetres(0);
            this.Dz = Length.FromMetres(0);
            this.Rx = Angle.Empty;
            this.Ry = Angle.Empty;
            this.Rz = Angle.Empty;
            this.M = new Scale(0, ScaleUnit.PartsPerMillion);

            // All seven values are zero here, so the parameter list describes an identity
            // transform: rotation matrix equals the unit matrix, scale factor 1.0, translation
            // zero.
            this.UpdateParametersFromProperties(coordOpCode);
            this.BuildMatrixes();
        }

        /// <summary>
        /// internal constructor for geocentric based coordinate frame rotation used in EPSG codes 1032.
        /// </summary>
        /// <param name="epsgCoordOpMethod">coordinate transformation method from EPSG database.</param>
        /// <param name="coordOperation">corresponding cooordinate  transformation for this method.</param>
        public CoordinateFrameRotation(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) : base(epsgCoordOpMethod, coordOperation)
        {
            this.coord_op_method_code = 1032;               // EPSG.DB Method Coordinate frame rotation (geocentric domain)
            // Reads ParameterList by position, so the list must hold at least seven entries in the
            // order dX, dY, dZ, rX, rY, rZ, scale; a shorter list throws and a reordered one
            // silently mixes values.
            this.UpdatePropertiesFromParameters();
            this.BuildMatrixes();
        }

        /// <summary>
        /// update properties from the parameter list and their values.
        /// </summary>
        private void UpdatePropertiesFromParameters()
        {
            // create Length instances from parameter value (stored against the UoM from EPSG DB and get upconverted to metres)
            this.Dx = Length.FromEpsgUom(this.ParameterList[0].parameter_value.Value, (LengthUoMCode)this.ParameterList[0].uom_code.Value);               // X-axis translation
            this.Dy = Length.FromEpsgUom(this.ParameterList[1].parameter_value.Value, (LengthUoMCode)this.ParameterList[1].uom_code.Value);               // Y-axis translation
            this.Dz = Length.FromEpsgUom(this.ParameterList[2].parameter_value.Value, (LengthUoMCode)this.ParameterList[2].uom_code.Value);               // Z-axis translation
            this.Rx = Angle.FromEpsgUom(this.ParameterList[3].parameter_value.Value, (AngleUoMCode)this.ParameterList[3].uom_code.Value);                // X-axis rotation
            this.Ry = Angle.FromEpsgUom(this.ParameterList[4].parameter_value.Value, (AngleUoMCode)this.ParameterList[4].uom_code.Value);                // Y-axis rotation
            this.Rz = Angle.FromEpsgUom(this.ParameterList[5].parameter_value.Value, (AngleUoMCode)this.ParameterList[5].uom_code.Value);                // Z-axis rotation
            // Each parameter_value and uom_code is read through .Value, so a null value or unit in
            // the stored record throws InvalidOperationException.
            this.M = Scale.FromEpsgUom(this.ParameterList[6].parameter_value.Value, this.ParameterList[6].uom_code.Value);                // Scale difference

        }
        /// <summary>
        /// update parameters from properties, and set corresponding values.
        /// </summary>
        /// <param name="coordOpCode">coordinate code to use for this transform instance.</param>
        public override void UpdateParametersFromProperties(int coordOpCode)
        {
            // The list is cleared first so repeated calls replace the seven records instead of
            // appending duplicates.
            this.ParameterList.Clear();
            // Parameter codes are coordOpCode plus 0..6, so two operations whose codes differ by
            // less than seven produce overlapping parameter codes.
            this.ParameterList.Add(new Parameter(coordOpCode, this.coord_op_method_code, coordOpCode, this.Dx.Value, LengthUnits.GetUnit(this.Dx.Units).Code, "X-axis translation", 1, "Yes"));
            this.ParameterList.Add(new Parameter(coordOpCode + 1, this.coord_op_method_code, coordOpCode, this.Dy.Value, LengthUnits.GetUnit(this.Dy.Units).Code, "Y-axis translation", 2, "Yes"));
            this.ParameterList.Add(new Parameter(coordOpCode + 2, this.coord_op_method_code, coordOpCode, this.Dz.Value, LengthUnits.GetUnit(this.Dz.Units).Code, "Z-axis translation", 3, "Yes"));
            // Rotations are written as total arc-seconds under unit code 9104, while the export in
            // GetEpsgParamValues writes decimal degrees under 9102; the two outputs differ by a
            // factor of 3600 for the same angle.
            this.ParameterList.Add(new Parameter(coordOpCode + 3, this.coord_op_method_code, coordOpCode, this.Rx.TotalSeconds, 9104, "X-axis rotation", 4, "Yes"));
            this.ParameterList.Add(new Parameter(coordOpCode + 4, this.coord_op_method_code, coordOpCode, this.Ry.TotalSeconds, 9104, "Y-axis rotation", 5, "Yes"));
            this.ParameterList.Add(new Parameter(coordOpCode + 5, this.coord_op_method_code, coordOpCode, this.Rz.TotalSeconds, 9104, "Z-axis rotation", 6, "Yes"));
            this.ParameterList.Add(new Parameter(coordOpCode + 6, this.coord_op_method_code, coordOpCode, this.M.Value, ScaleUnits.EpsgUomPpm, "Scale difference", 7, "Yes"));
        }
        // build the forward and reverse rotation and translation matrices
        private void BuildMatrixes()
        {
            // forward transform
            this.fwdRotation = new Matrix(3, 3, 1);
            // Small-angle rotation matrix: diagonal stays 1 and only the signed rotation terms are
            // filled, which holds only for rotations of a few arc-seconds; 1" is about 4.85e-6
            // rad.
            this.fwdRotation[0, 1] = this.Rz.Radians;
            this.fwdRotation[0, 2] = - this.Ry.Radians;
            this.fwdRotation[1, 0] = -this.Rz.Radians;
            this.fwdRotation[1, 2] = this.Rx.Radians;
            this.fwdRotation[2, 0] = this.Ry.Radians;
            this.fwdRotation[2, 1] = -this.Rx.Radians;
            
            // reverse transform
            this.revRotation = new Matrix(3, 3, 1);
            // The reverse matrix is the transpose of the forward one, which inverts it only to
            // first order in the small angles.
            this.revRotation[0, 1] = -this.Rz.Radians;
            this.revRotation[0, 2] = this.Ry.Radians;
            this.revRotation[1, 0] = this.Rz.Radians;
            this.revRotation[1, 2] = -this.Rx.Radians;
            this.revRotation[2, 0] = -this.Ry.Radians;
            this.revRotation[2, 1] = this.Rx.Radians;

            this.fwdTranslation = new Matrix(3, 1);
            this.fwdTranslation[0, 0] = this.Dx.Metres;
            this.fwdTranslation[1, 0] = this.Dy.Metres;
            this.fwdTranslation[2, 0] = this.Dz.Metres;

            // Reverse applies the negated translation after rotating, so Reverse(Forward(p))
            // returns p only approximately, with error of order the rotation times the scale
            // difference.
            this.revTranslation = new Matrix(3, 1);
            this.revTranslation[0, 0] = -this.Dx.Metres;
            this.revTranslation[1, 0] = -this.Dy.Metres;
            this.revTranslation[2, 0] = -this.Dz.Metres;
        }

        /// <summary>
        /// get EPSG parameter values (for later exporting to EPSG compatible database).
        /// </summary>
        /// <param name="coordOpCode">coordinate operation code.</param>
        public override IEnumerable<epsg_coordoperationparamvalue> GetEpsgParamValues(int coordOpCode)
        {
            // Each record carries its fixed registry parameter code 8605..8611; the order matches
            // ParameterList so both can be read back by position.
            return new List<epsg_coordoperationparamvalue>
            {
                new epsg_coordoperationparamvalue{coord_op_code=coordOpCode, coord_op_method_code = this.coord_op_method_code, parameter_code =ParameterCodeConstants.XAxisTranslation, parameter_value = this.Dx.Value, uom_code= LengthUnits.GetUnit(Dx.Units).EpsgCode}, // X-axis translation
                new epsg_coordoperationparamvalue{coord_op_code=coordOpCode, coord_op_method_code = this.coord_op_method_code, parameter_code =ParameterCodeConstants.YAxisTranslation, parameter_value = this.Dy.Value, uom_code= LengthUnits.GetUnit(Dy.Units).EpsgCode}, // Y-axis translation
                new epsg_coordoperationparamvalue{coord_op_code=coordOpCode, coord_op_method_code = this.coord_op_method_code, parameter_code =ParameterCodeConstants.ZAxisTranslation, parameter_value = this.Dz.Value, uom_code= LengthUnits.GetUnit(Dz.Units).EpsgCode}, // Z-axis translation
                new epsg_coordoperationparamvalue{coord_op_code=coordOpCode, coord_op_method_code = this.coord_op_method_code, parameter_code =ParameterCodeConstants.XAxisRotation, parameter_value = this.Rx.DecimalDegrees, uom_code= 9102 },                                                                   // X-axis rotation
                new epsg_coordoperationparamvalue{coord_op_code=coordOpCode, coord_op_method_code = this.coord_op_method_code, parameter_code =ParameterCodeConstants.YAxisRotation, parameter_value = this.Ry.DecimalDegrees, uom_code= 9102},                                                                   // Y-axis rotation
                new epsg_coordoperationparamvalue{coord_op_code=coordOpCode, coord_op_method_code = this.coord_op_method_code, parameter_code =ParameterCodeConstants.ZAxisRotation, parameter_value = this.Rz.DecimalDegrees, uom_code= 9102 },                                                                  // Z-axis rotation
                new epsg_coordoperationparamvalue{coord_op_code=coordOpCode, coord_op_method_code = this.coord_op_method_code, parameter_code =ParameterCodeConstants.ScaleDifference, parameter_value = this.M.ToPpm().Value, uom_code= ScaleUnits.GetUnit(ScaleUnit.PartsPerMillion).EpsgCode }                                // Scale difference
            };
        }

        #region Overrides from CoordinateOperationMethod

       
        /// <summary>
        /// forward coordinate transformation.
        /// </summary>
        /// <param name="value">input coordinate.</param>
        /// <returns>output transformed coordinate.</returns>
        public override Coordinate Forward(Coordinate value)
        { 
            // The input must be Geocentric; any other coordinate type makes xyz null and the next
            // line throws NullReferenceException.
            Geocentric xyz = value as Geocentric;
            Matrix inPosition = new Matrix(3, 1);
            inPosition[0, 0] = xyz.X.Metres;
            inPosition[1, 0] = xyz.Y.Metres;
            inPosition[2, 0] = xyz.Z.Metres;

            Matrix rotatedPosition = this.fwdRotation * inPosition;
            // Scale is applied as 1 + M in unity; for example 2 ppm gives a factor of 1.000002,
            // about 12.7 m at the earth's radius.
            Matrix transformedPosition = (rotatedPosition * (1.0 + this.M.ToUnity().Value))+ this.fwdTranslation;

            // Results are built with new Length(metres), so output units are metres whatever units
            // the input used.
            Geocentric transformed = new Geocentric { X = new Length(transformedPosition[0, 0]), Y = new Length(transformedPosition[1, 0]), Z = new Length(transformedPosition[2, 0]) };
            return transformed;
        }

        /// <summary>
        /// reverse transform.
        /// </summary>
        /// <param name="value">forward transformed coordinate.</param>
        /// <returns>input coordinate back.</returns>
        public override Coordinate Reverse(Coordinate value)
        {
            Geocentric xyz = value as Geocentric;
            Matrix inPosition = new Matrix(3, 1);
            inPosition[0, 0] = xyz.X.Metres;
            inPosition[1, 0] = xyz.Y.Metres;
            inPosition[2, 0] = xyz.Z.Metres;

            Matrix rotatedPosition = this.revRotation * inPosition;
            // Dividing by (1 + M) is approximated by multiplying by (1 - M), which is accurate for
            // ppm-sized scale differences.
            Matrix inversePosition = (rotatedPosition * (1.0 - this.M.ToUnity().Value)) + this.revTranslation;

            Geocentric inverseXyz = new Geocentric { X = new Length(inversePosition[0, 0]), Y = new Length(inversePosition[1, 0]), Z = new Length(inversePosition[2, 0]) };
            return inverseXyz;
        }

        #endregion
    }
}
