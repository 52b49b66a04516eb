/*
 * Computes grid convergence as true azimuth minus grid bearing, normalized by the Angle type.
 */
using ElleVo.Common.Units;


namespace ElleVo.Geodetics
{
    public class ConvergenceHelpers
    {
        public static Angle GaussBomfordConvergence(Angle trueAzimuth, Angle gridBearing)
        {
            return (trueAzimuth - gridBearing).Normalize();
        }
    }
}
