/*
 * Exposes an observation provider that supplies vertical velocity observations to consumers of
 * this interface.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
    public interface IVerticalKalmanFilterObservationProvider
    {
        ObservationProvider<VelocityVerticalObservation> VelocityVerticalDataProvider { get; }
    }
}
