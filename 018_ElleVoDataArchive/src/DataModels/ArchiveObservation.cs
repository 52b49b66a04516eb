/*
 * Pairs an observation of any Observation subtype with the time given to the constructor; both
 * values are set once there and only the class itself could change them afterwards.
 */
using System;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.DataModels
{
    public class ArchiveObservation<T> where T : Observation
    {
        public ArchiveObservation(DateTime utcTime, T observation)
        {
            UtcTime = utcTime;
            Observation = observation;
        }
        public DateTime UtcTime { get; private set; }
        public T Observation { get; private set; }
    }
}
