using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Conversions
{

    /// <summary>
    /// transformations to convert geographic coordinates to or from a LCP1 
    /// Projection that has West orientation from https://epsg.org/guidance-notes.html?subpage=456
    /// </summary>
    public class LambertOneStandardParallelWestOrientated : LambertOneStandardParallel
    {

        /// <summary>
        /// create a west orientated LCP1 projection from the EPSG DB rows
        /// </summary>
        /// <param name="epsgCoordOpMethod"></param>
        /// <param name="coordOperation"></param>
        public LambertOneStandardParallelWestOrientated(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation) :
            base(epsgCoordOpMethod, coordOperation)
        {
            // Only the method code differs from the base class; the forward and reverse formulas
            // are inherited unchanged.
            this.coord_op_method_code = 9826;
        }
    }
}
