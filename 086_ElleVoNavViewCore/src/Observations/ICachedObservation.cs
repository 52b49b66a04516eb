/*
 * Gives the most recent observation, covariant in the observation type.
 */
using ElleVo.Common;
using ElleVo.NavViewCore.Observations.Events;
using ElleVo.Common.Events;

namespace ElleVo.NavViewCore.Observations {
    public interface ICachedObservation<out T> 
        where T : Observation {
        T LastObservation { get; }
    }
}
