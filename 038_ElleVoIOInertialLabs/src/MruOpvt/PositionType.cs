/*
 * Lists the types of position solution, each with Description text for display.
 */
using System.ComponentModel;

namespace ElleVo.IO.InertialLabs.MruOpvt
{
    /// <summary>
    /// Position type flag - indicates the type of solution.
    /// </summary>
    internal enum PositionType
    {
        /// <summary>
        /// Values are implicit and count from 0 in this order, so SinglePointPosition is 0,
        /// RTKNarrow is 5 and ConvergedTerraStarL is 10. Inserting or reordering members shifts
        /// every later number.
        /// </summary>
        [Description("Single point position")]
        SinglePointPosition,
        [Description("DGPS (pseudorange differential solution);")]
        DGPS,
        [Description("Solution calculated using corrections from SBAS")]
        SBAS,
        [Description("PPP solution")]
        PPP,
        [Description("RTK (other) solution")]
        RTKOther,
        [Description("RTK (narrow-int) solution")]
        RTKNarrow,
        /// <summary>
        /// Other has the value 6 and sits between the RTK and TerraStar members, not at the end.
        /// </summary>
        [Description("Other")]
        Other,
        [Description("Converging TerraStar-C, TerraStar-C PRO or TerraStar-X solution")]
        ConvergingTerraStarC,
        [Description("Converged TerraStar-C, TerraStar-C PRO or TerraStar-X solution")]
        ConvergedTerraStarC,
        [Description("Converging TerraStar-L solution")]
        ConvergingTerraStarL,
        [Description("Converged TerraStar-L solution")]
        ConvergedTerraStarL
    }
}
