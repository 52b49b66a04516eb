/*
 * Declares a contract that pairs read-only per-axis displacement lengths with settable per-axis
 * velocities, their averages, and two velocity observation properties; it carries no logic, so
 * each implementer decides how the velocities relate to the deltas.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Tss.DataSentences
{
    public interface ILinearRateToVelocity
    {
        Length DeltaX { get; }
        Length DeltaY { get; }
        Length DeltaZ { get; }

        Speed LinearVelocityX { get; set; }
        Speed LinearVelocityY { get; set; }
        Speed LinearVelocityZ { get; set; }

        Speed AverageLinearVelocityX { get; set; }
        Speed AverageLinearVelocityY { get; set; }
        Speed AverageLinearVelocityZ { get; set; }

        LinearVelocityObservation LinearVelocityObservation { get; set; }
        LinearVelocityObservation AverageLinearVelocityObservation { get; set; }
    }
}
