/*
 * Binds the generic provider status view model to horizontal velocity observations, forwarding the
 * provider to the base constructor and adding nothing else.
 */
using ElleVo.Calculations.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.ViewModels
{
    public class StatusVelocityHorizontalProviderViewModel : StatusObservationProviderViewModel<VelocityHorizontalObservation>
    {
        public StatusVelocityHorizontalProviderViewModel(ObservationProvider<VelocityHorizontalObservation> observationProvider)
            : base(observationProvider)
        { }
    }
}
