/*
 * Lists why a GNSS solution is present or absent, with Description texts. GNSS is 0 and Other is
 * 3, in declaration order.
 */
using System.ComponentModel;

namespace ElleVo.IO.InertialLabs.MruOpvt
{
    internal enum SolutionStatus
    {
        [Description("GNSS solution is computed")]
        GNSS,

        [Description("Insufficient observations")]
        Insufficient,

        [Description("Not yet converged from cold start")]
        NotConverged,

        [Description("Other reason of absent solution")]
        Other

    }
}
