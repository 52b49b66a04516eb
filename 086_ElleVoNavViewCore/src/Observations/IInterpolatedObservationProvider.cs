/*
 * Returns observations interpolated at a query time, gives the current system time and the first
 * item, and offers cleanup.
 */
using System;

namespace ElleVo.NavViewCore.Observations {
    public interface IInterpolatedObservationProvider<out T>
        where T : Observation {
        TimeSpan? CurrentSystemTime { get; }
        T InterpolateValue(TimeSpan queryTime);

        T PeekFirstItem { get; }

        void Cleanup();
    }
}
