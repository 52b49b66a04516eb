/*
 * Registers method code 1046 for a vertical operation, but neither direction reads any parameter
 * or converts units, so Forward and Reverse are trivially inverse to each other.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using ElleVo.Geodetics.ViewModels;

namespace ElleVo.Geodetics.Transforms
{
    /// <summary>
    /// Vertical offset and slope method; heights are passed through unchanged.
    /// </summary>
    /// <remarks>
    /// https://epsg.org/coord-op-method_1046/Vertical-offset-and-slope.html
    /// </remarks>
    public class VerticalOffsetAndSlope : CoordinateOperationMethod
    {
        #region Constructors

        public VerticalOffsetAndSlope(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
            : base(epsgCoordOpMethod, coordOperation)
        {
            // Only the method code is set; no parameters are read into fields.
            coord_op_method_code = 1046;
        }
        #endregion Constructors

        #region Methods

        public override Coordinate Forward(Coordinate value)
        {
            // The input must be a Vertical1D; any other coordinate makes the cast null and the
            // Height read fails.
            Vertical1D coordinate = value as Vertical1D;

            // Return the height unchanged
            Vertical1D result = new Vertical1D(coordinate.Height);

            return result;
        }

        public override Coordinate Reverse(Coordinate value)
        {
            Vertical1D coordinate = value as Vertical1D;

            // Return the height unchanged
            Vertical1D result = new Vertical1D(coordinate.Height);

            return result;
        }
        #endregion Methods
    }
}
