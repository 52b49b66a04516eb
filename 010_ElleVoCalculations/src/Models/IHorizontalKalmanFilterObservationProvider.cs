/*
 * Exposes an observation provider that supplies horizontal velocity observations to consumers of
 * this interface.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
    public interface IHorizontalKalmanFilterObservationProvider
    {
        ObservationProvider<VelocityHorizontalObservation> VelocityHorizontalDataProvider  { get; }
    }
}
