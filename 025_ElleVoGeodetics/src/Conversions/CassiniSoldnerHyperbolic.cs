/*
 * Cassini-Soldner with method code 9833, which turns on the hyperbolic correction branches in the
 * inherited Forward and Reverse.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.Geodetics.Conversions
{
    public class CassiniSoldnerHyperbolic : CassiniSoldner
    {
        public CassiniSoldnerHyperbolic(EPSGModel.epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = 9833;
        }
    }
}
