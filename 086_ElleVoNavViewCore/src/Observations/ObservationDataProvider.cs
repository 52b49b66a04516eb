using System;
using ElleVo.Common.Coordinates;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// A class object to retrieve and record observation data from the <see cref="RealTimeObservationService"/> and provide it
    /// to view models and other classes.  Collected data is timestamped by <see cref="Observation.SystemTime"/>
    /// </summary>
    /// <typeparam name="T">The observation type from which data can be retrieved.</typeparam>
    public sealed class ObservationDataProvider<T> : IDisposable where T : Observation
    {
        /// <summary>
        /// Holds only the latest observation, replaced by each callback; readers copy it to a local
        /// so both the age check and the extraction see the same instance.
        /// </summary>
        private T observation;
        private readonly ObservationObserverEx<T> observer;

        public ObservationDataProvider()
        {
            observer = new ObservationObserverEx<T>(OnObservation);
        }

        /// <summary>
        /// Guid.Empty means no data source is attached.
        /// </summary>
        public Guid DataSourceId => observer.DataSource?.Id ?? Guid.Empty;

        private void OnObservation(object sender, T obs)
        {
            observation = obs;
            // Raised on the observer's calling thread, so handlers that touch the UI must marshal
            // it themselves.
            NewObservation?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs> NewObservation;

        public void UpdateSource(Guid dataSourceId)
        {
            // Replaces the source; the last observation from the old source stays until a new one
            // arrives.
            observer.DataSource = RealTimeObservationService.FindDataSource<T>(dataSourceId);
        }

        public TU GetObsValue<TU>(TimeSpan maxAge, Func<T, TU> propertyExtractor, TU defaultValue)
        {
            T o = observation;
            // Age must be strictly below maxAge; a value exactly maxAge old returns the default.
            return o != null && o.Age < maxAge ? propertyExtractor(o) : defaultValue;
        }

        public T GetObs(TimeSpan maxAge)
        {
            T o = observation;
            return o != null && o.Age < maxAge ? o : null;
        }

        /// <summary>
        /// Get both the value of the property and the <see cref="TimeSpan"/> of the observation.
        /// </summary>
        /// <typeparam name="TU">The type of the stored data.</typeparam>
        /// <param name="maxAge">The maximum age for the stored data.</param>
        /// <param name="propertyExtractor">The closure to retrieve the data.</param>
        /// <param name="defaultValue">The value to be returned in the event the data is not present.</param>
        /// <returns></returns>
        public TimeStampedValue<TU> GetObsTimeStampedValue<TU>(TimeSpan maxAge, Func<T, TU> propertyExtractor, TU defaultValue)
        {
            T o = observation;
            TU value = (o != null && o.Age < maxAge) ? propertyExtractor(o) : defaultValue;
            // The timestamp is filled in even when the observation is too old, so callers can see
            // how stale the default is; with no observation at all it is TimeSpan.MinValue.
            TimeSpan timeStamp = o?.SystemTime ?? TimeSpan.MinValue;

            return new TimeStampedValue<TU>(timeStamp, value);
        }

        public void Dispose()
        {
            observer.Dispose();
        }
    }

    public class TimeStampedValue<T>
    {
        public TimeStampedValue(TimeSpan systemTime, T value)
        {
            SystemTime = systemTime;
            Value = value;
        }

        public TimeSpan SystemTime { get; }
        public T Value { get; }
    }
}
