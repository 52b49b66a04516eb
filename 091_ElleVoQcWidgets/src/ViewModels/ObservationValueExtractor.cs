/*
 * Pairs an observation with a function that turns it into a number. Value calls that function on
 * every read, so replacing ValueExtractor changes the value of an item that already exists. The
 * time members pass through to the observation, and CompareTo orders the item against a TimeSpan
 * by SystemTime.
 */
using System;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.QcWidgets.ViewModels
{
    internal class ObservationValueExtractor<T> : ISystemTime, IComparable<TimeSpan> where T : Observation
    {
        private readonly T observation;

        public ObservationValueExtractor(T observation, Func<T, double> valueExtractor)
        {
            this.observation = observation;
            ValueExtractor = valueExtractor;
        }

        public TimeSpan SystemTime => observation.SystemTime;

        public TimeSpan Age => observation.Age;

        public DateTime UtcTime => observation.UtcTime;
        
        public Func<T,double> ValueExtractor { get; set; }

        public double Value => ValueExtractor(observation);

        public int CompareTo(TimeSpan other)
        {
            return SystemTime.CompareTo(other);
        }
    }
}
