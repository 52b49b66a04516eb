/*
 * Pairs a raw observation with its corrected form, the id of the source that produced it and the
 * maximum age it is kept for. SystemTime is taken from the raw observation, not the corrected one.
 */
using System;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.Models
{
    public class CorrectedObservation<T> where T:Observation
    {
        public CorrectedObservation(T observed, T corrected, Guid sourceId, TimeSpan maxAge)
        {
            Observed = observed;
            Corrected = corrected;
            ObservationSourceId = sourceId;
            MaxAge = maxAge;
        }

        public TimeSpan SystemTime => Observed.SystemTime;
        public T Observed { get; set; }
        public T Corrected { get; set; }

        public Guid ObservationSourceId { get; }
        public TimeSpan MaxAge { get; }
    }
}
