/*
 * Chart series that plots the items of an observation buffer as circle markers in a scatter
 * series.
 */
using ElleVo.Common.Charts.Behaviors;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.ViewModels
{
    public class ObservationSeriesViewModel<T> : SeriesViewModel where T : Observation
    {
        private readonly IObservableObservationBuffer<T> observationBuffer;

        public ObservationSeriesViewModel(IObservableObservationBuffer<T> observationBuffer)
        {
            this.observationBuffer = observationBuffer;
            SeriesType = SeriesType.Scatter;
            MarkerType = MarkerType.Circle;
            // The buffer's Items collection becomes the series source; a null buffer throws here
            // when Items is read.
            Source = observationBuffer.Items;
        }
    }
}
