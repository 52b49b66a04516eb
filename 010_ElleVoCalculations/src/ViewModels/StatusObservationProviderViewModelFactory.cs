/*
 * Maps an observation provider to the status view model subclass for its observation type. The
 * checks run in a fixed order over the five supported types, and the subclass is cast back to the
 * generic base.
 */
using ElleVo.NavViewCore.Observations;
using ElleVo.Calculations.Models;


namespace ElleVo.Calculations.ViewModels
{
    public static class StatusObservationProviderViewModelFactory<T> where T : Observation
    {
        /// <summary>
        /// The explorer node for a provider calls this when its detail view is requested.
        /// </summary>
        public static StatusObservationProviderViewModel<T> Create(ObservationProvider<T> observationProvider)
        {
            if (observationProvider is ObservationProvider<Geographic2DObservation>)
            {
                return (new StatusGeographic2DProviderViewModel(observationProvider as ObservationProvider<Geographic2DObservation>) as StatusObservationProviderViewModel<T>);
            }
            if (observationProvider is ObservationProvider<ElevationObservation>)
            {
                return (new StatusElevationProviderViewModel(observationProvider as ObservationProvider<ElevationObservation>) as StatusObservationProviderViewModel<T>);
            }
            if (observationProvider is ObservationProvider<HeadingObservation>)
            {
                return (new StatusHeadingProviderViewModel(observationProvider as ObservationProvider<HeadingObservation>) as StatusObservationProviderViewModel<T>);
            }
            if (observationProvider is ObservationProvider<PitchRollObservation>)
            {
                return (new StatusPitchRollProviderViewModel(observationProvider as ObservationProvider<PitchRollObservation>) as StatusObservationProviderViewModel<T>);
            }
            if (observationProvider is ObservationProvider<VelocityHorizontalObservation>)
            {
                return (new StatusVelocityHorizontalProviderViewModel(observationProvider as ObservationProvider<VelocityHorizontalObservation>) as StatusObservationProviderViewModel<T>);
            }

            // Any provider whose observation type is not one of the five throws here, so no other
            // type can be shown in a status panel.
            throw new System.NotSupportedException();
        }
    }
}
