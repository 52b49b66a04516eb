/*
 * Chooses the status view model that matches the concrete type of an observation source. It tests
 * the types in a fixed order and throws NotSupportedException for any other source.
 */
using ElleVo.Calculations.Models;
using ElleVo.NavViewCore.Observations;
using System;

namespace ElleVo.Calculations.ViewModels
{
    public static class StatusObservationSourceViewModelFactory<T> where T : Observation
    {
        public static StatusObservationSourceViewModel<T> Create(Models.IObservationSource<T> observationSource)
        {
            if (observationSource is Geographic2DSource)
            {
                // The result goes through an as conversion, so a view model whose observation type
                // differs from T comes back as null instead of raising an exception.
                return new StatusGeographic2DSourceViewModel((Geographic2DSource)observationSource) as StatusObservationSourceViewModel<T>;
            }
            else if (observationSource is ElevationSource)
            {
                return new StatusElevationSourceViewModel((ElevationSource)observationSource) as StatusObservationSourceViewModel<T>;
            }
            else if (observationSource is HeadingSource)
            {
                return new StatusHeadingSourceViewModel((HeadingSource)observationSource) as StatusObservationSourceViewModel<T>;
            }
            else if (observationSource is PitchRollSource)
            {
                return new StatusPitchRollSourceViewModel((PitchRollSource)observationSource) as StatusObservationSourceViewModel<T>;
            }
            else if (observationSource is VelocityHorizontalSource)
            {
                return new StatusVelocityHorizontalSourceViewModel((VelocityHorizontalSource)observationSource) as StatusObservationSourceViewModel<T>;
            }
            else
            {
                // Sources of any type not tested above, including null, end here.
                throw new NotSupportedException();
            }
        }
    }
}
