/*
 * Rigid-body typed observation source that adds a covariant sensor config, a fixed-size circular
 * queue of recent corrected observations, a typed event that hides the base event, and a
 * base-observation setter.
 */
using System;

using ElleVo.Common.Collections;
using ElleVo.Common.Events;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.Models
{
    public interface IObservationSource<T, out TU> : IObservationSource where T: Observation where TU: SensorConfig
    {
        TU Config { get; }

        FixedSizeCircularQueue<CorrectedObservation<T>> RecentData { get; }

        new event EventHandler<EventArgs<CorrectedObservation<T>>>? NewObservation;

        void SetBaseObservation(T value);
    }

#nullable restore
}
