/*
 * Event arguments holding one non-null observation of a specific type. The implicit conversion
 * from the observation and the explicit conversion back let handlers wrap and unwrap it directly.
 */
using System;

namespace ElleVo.NavViewCore.Observations.Events
{
    public class ObservationEventArgs<T> : EventArgs where T : Observation
    {
        public static implicit operator ObservationEventArgs<T>(T observation) => new ObservationEventArgs<T>(observation);
        public static explicit operator T(ObservationEventArgs<T> e) => e.Observation;

        public ObservationEventArgs(T observation)
        {
            // A null observation throws ArgumentNullException, even when passed through the
            // implicit conversion.
            if (observation == null)
                throw new ArgumentNullException();
            Observation = observation;
        }

        public T Observation { get; private set; }
    }
}
