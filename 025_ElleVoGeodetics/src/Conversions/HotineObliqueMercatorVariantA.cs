/*
 * Reuses the ObliqueMercator conversion unchanged and only sets the method code to 9812 after the
 * base constructor runs.
 */
using ElleVo.Common.Coordinates;

namespace ElleVo.Geodetics.Conversions
{
    public class HotineObliqueMercatorVariantA : ObliqueMercator
    {
        public HotineObliqueMercatorVariantA(EPSGModel.epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = 9812;
        }
    }
}
