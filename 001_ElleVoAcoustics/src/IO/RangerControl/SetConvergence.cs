/*
 * Builds the command that sets the convergence angle in decimal degrees with invariant culture, so
 * -0.5 degrees becomes "Application,Set,Convergence=-0.5". SetConvergenceResponse parses the
 * reply.
 */
using ElleVo.Common;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using System.Globalization;


namespace ElleVo.Acoustics.IO.RangerControl
{
    public class SetConvergence : RangerRequest
    {
        public SetConvergence(Angle convergence)
        {
            Convergence = convergence;
        }

        public override string Description
        {
            get { return "Set convergence"; }
        }

        private Angle Convergence { get; set; }

        public override string GetRequestString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Application,Set,Convergence={0}", Convergence.DecimalDegrees);
        }
    }
}
