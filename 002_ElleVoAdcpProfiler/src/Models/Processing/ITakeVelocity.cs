/*
 * Internal contract taking velocities with their depth and DepthCell, plus a per-cell acceptance
 * check.
 */
using ElleVo.NavViewCore.Observations;

namespace ElleVo.AdcpProfiler.Models.Processing
{
    internal interface ITakeVelocity
    {
        void AddVelocity(double depth, ProcessingVelocity velocity, DepthCell cell);

        bool IsAccepted(DepthCell cell);
    }
}
