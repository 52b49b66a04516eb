/*
 * Builds the fixed, parameter-free "Application,Get,Convergence" query. Its reply, matched by the
 * same prefix, is parsed into an Angle by GetConvergenceResponse.
 */
using ElleVo.Common;
using ElleVo.Common.Time;

namespace ElleVo.Acoustics.IO.RangerControl
{
    public class GetConvergence : RangerRequest
    {
        public GetConvergence()
        {
            ;
        }

        public override string Description
        {
            get { return "Get convergence"; }
        }

        public override string GetRequestString()
        {
            return "Application,Get,Convergence";
        }
    }    
}
