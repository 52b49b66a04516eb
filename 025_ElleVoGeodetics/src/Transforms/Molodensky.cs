/*
 * Molodensky reuses AbridgedMolodensky's behaviour and only sets the method code to 9604, after
 * the base constructor has run.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Transforms
{
    public class Molodensky : AbridgedMolodensky
    {
        public Molodensky(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
      : base(epsgCoordOpMethod, coordOperation)
        {
            coord_op_method_code = 9604;
        }
    }
}
