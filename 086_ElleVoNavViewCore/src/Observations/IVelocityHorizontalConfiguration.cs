/*
 * Configuration combining 1D rotation and scale corrections with a mounting Angle.
 */
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
    public interface IVelocityHorizontalConfiguration : IRotation1DCorrection, IScale1DCorrection, IObservationConfiguration
    {
        Angle MountingAngle { get; }
    }
}
