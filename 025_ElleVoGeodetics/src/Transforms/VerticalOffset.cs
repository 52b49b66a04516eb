/*
 * Implements a vertical offset between two height systems: a height is sign-adjusted by m and
 * shifted by a fixed Offset. An instance is built either from an EPSG method record plus an
 * operation, reading Offset from the first parameter, or from scratch, writing Offset back into
 * ParameterList. UpdateFields derives the source and target units and m from the first axis of
 * each CRS of CoordOp, and must run with a CoordOp before Forward or Reverse give scaled results.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using ElleVo.Geodetics.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Geodetics.Transforms
{
    // This method returns the orthometric height given the ellipsoidal height
    public class VerticalOffset : CoordinateOperationMethod
    {
        #region Fields
        private LengthUnit sourceUom;
        private LengthUnit targetUom;
        /// <summary>
        /// Sign factor: 1 when the source and target axes point the same way and -1 otherwise; it
        /// stays 0 until UpdateFields runs with a CoordOp.
        /// </summary>
        private double m;

        #endregion Fields

        #region Constructors

        public VerticalOffset(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
            : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = 9616;
            // Offset must be read from ParameterList before anything relies on it, which needs a
            // first parameter with both a value and a unit code.
            UpdatePropertiesFromParameters();
            UpdateFields();
        }

        public VerticalOffset(int coordOpCode)
        {
            // No corresponding EPSG coord method code provided. Create from scratch
            coord_op_method_code = 9616;
            // Rebuilds ParameterList from Offset; UpdateFields then leaves the fields unchanged
            // while CoordOp is null.
            UpdateParametersFromProperties(coordOpCode);
        }


        #endregion Constructors

        #region Properties

        public Length Offset { get; set; }

        #endregion Properties

        #region Methods
        // Converts ellipsoidal height to orthometric height
        public override Coordinate Forward(Coordinate value)
        {
            // Works in target units: with m = -1, a 10 m height and a 2 m offset give -10 + 2 = -8
            // m.
            Vertical1D coordinate = value as Vertical1D;

            // Convert the coordinate value
            var scaledHeight = m * coordinate.Height.ToUnitType(targetUom).Value;
            var offset = Offset.ToUnitType(targetUom).Value;

            return new Vertical1D(new Length(scaledHeight + offset, targetUom));
        }

        /// <summary>
        /// Inverts Forward in source units: y = -8, offset 2 and m = -1 give -1 × (-8 - 2) = 10,
        /// the original height when both units match.
        /// </summary>
        public override Coordinate Reverse(Coordinate value)
        {
            var height = (value as Vertical1D).Height.ToUnitType(sourceUom).Value;
            var offset = Offset.ToUnitType(sourceUom).Value;

            return new Vertical1D(new Length(m * (height - offset), sourceUom));
        }

        public override void UpdateParametersFromProperties(int coordOpCode)
        {
            ParameterList.Clear();

            ParameterList.Add(new Parameter(
                coordOpCode,
                coord_op_method_code,
                coordOpCode,
                Offset.Value,
                LengthUnits.GetUnit(Offset.Units).EpsgCode.Value,
                "Vertical Offset",
                1,
                "Yes"));

            UpdateFields();
        }

        /// <summary>
        /// Returns a single EPSG parameter record for the offset, tagged with the vertical-offset
        /// parameter code and the offset's EPSG unit code.
        /// </summary>
        public override IEnumerable<epsg_coordoperationparamvalue> GetEpsgParamValues(int coordOpCode)
        {
            return new List<epsg_coordoperationparamvalue>
            {
              new epsg_coordoperationparamvalue
              {
                coord_op_code = coordOpCode,
                coord_op_method_code = this.coord_op_method_code,
                parameter_code = ParameterCodeConstants.VerticalOffset,
                parameter_value = this.Offset.Value,
                uom_code = LengthUnits.GetUnit(Offset.Units).EpsgCode
              },
            };
        }

        private void UpdatePropertiesFromParameters()
        {
            // Update the offset from the ParameterList
            Offset = Length.FromEpsgUom(ParameterList[0].parameter_value.Value, ParameterList[0].uom_code.Value);
        }

        private void UpdateFields()
        {
            if (CoordOp == null)
            {
                return;
            }

            // Based on the source and target crs, we need to figure out whether to add or subtract the offset

            var sourceCrs = CoordinateReferenceSystem.Create(CoordOp.source_crs_code.Value);
            var targetCrs = CoordinateReferenceSystem.Create(CoordOp.target_crs_code.Value);

            // Update the units
            sourceUom = LengthUnits.ToLengthUnit((LengthUoMCode)sourceCrs.CoordinateSystem.CoordAxisList.First().UomCode);
            targetUom = LengthUnits.ToLengthUnit((LengthUoMCode)targetCrs.CoordinateSystem.CoordAxisList.First().UomCode);

            // Now the directions
            string sourceCrsAxisOrientation = sourceCrs.CoordinateSystem.CoordAxisList.First().CoordAxisOrientation;
            string targetCrsAxisOrientation = targetCrs.CoordinateSystem.CoordAxisList.First().CoordAxisOrientation;

            // Any difference in the orientation strings, even in letter case, gives -1, because ==
            // compares them ordinally.
            m = sourceCrsAxisOrientation == targetCrsAxisOrientation ? 1 : - 1;
        }
        #endregion Methods
    }
}
