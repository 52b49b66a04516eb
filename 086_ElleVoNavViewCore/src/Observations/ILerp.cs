/*
 * Interpolates an observation toward another observation at a given time.
 */
using System;
namespace ElleVo.NavViewCore.Observations {
    public interface ILerp<T>
        where T : Observation {
        T Lerp(T nextObs, TimeSpan time);
    }
}
