/*
 * Raises an event for new observations of type T.
 */
using System;
using ElleVo.NavViewCore.Observations.Events;

namespace ElleVo.NavViewCore.Observations {
    public interface IObservationPublisher<T> 
        where T : Observation {
        event EventHandler<ObservationEventArgs<T>> NewObservation;
    }
}
