/*
 * Typed observation source that extends the untyped contract with the current corrected
 * observation, a concurrent queue of recent corrected data, raw and corrected data sources, and a
 * typed event that hides the base event.
 */
using System;
using System.Collections.Concurrent;

using ElleVo.Common.Events;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.Models
{
    public interface IObservationSource<T> : IObservationSource where T : Observation
    {
        CorrectedObservation<T>? CurrentObservation { get; }

        ConcurrentQueue<CorrectedObservation<T>> RecentData { get; }

        DataSource<T> CorrectedDataSource { get; }

        DataSource<T> RawDataSource { get; }

        new event EventHandler<EventArgs<CorrectedObservation<T>>>? NewObservation;

        void SetBaseObservation(T value);
    }
}
