namespace ElleVo.NavViewCore.Observations
{
    using ElleVo.Common.Extensions;
    using System;

    using ElleVo.Common.Helpers;
    using ElleVo.Common.Time;
    using ElleVo.NavViewCore.Observations.Events;

    /// <summary>
    /// A generic observation class for continuous variables, where there is the possibility
    /// that a missed observation will need interpolating between previous and next values.
    /// </summary>
    /// <typeparam name="T">The type of all sources will be the same</typeparam>
    public class InterpolatedObservationObserver<T> : IDisposable
        where T : Observation, ILerp<T>
    {
        /// <summary>
        /// Calls to GetObservation take a snapshot of this buffer with ToArray, because
        /// OnNewObservation adds to it from the data source's event.
        /// </summary>
        private readonly ObservationBuffer<T> observationData;
        private DataSource<T> dataSource;

        /// <summary>
        /// Creates an instance of the <see cref="InterpolatedObservationObserver{T}"/> class.
        /// Required data source is not set by default.
        /// </summary>
        /// <param name="bufferInterval">
        /// The time interval over which interpolation can be performed between
        /// the observations in the buffer
        /// </param>
        public InterpolatedObservationObserver(TimeSpan bufferInterval)
        {
            // The buffer span is held between 100 ms and 10 s; for example a request for 30 s
            // becomes 10 s.
            var localBufferInterval = bufferInterval.Clamp(TimeSpan.FromMilliseconds(100),
                TimeSpan.FromSeconds(10));
            dataSource = DataSource<T>.None;
            observationData = new ObservationBuffer<T>(localBufferInterval);
        }
        /// <summary>
        /// Required data source Id.
        /// </summary>
        public Guid DataSourceId
        {
            get => dataSource?.Id ?? Guid.Empty;
            // Resolving the Guid goes through the data source setter, so the event subscription
            // moves to the new source.
            set => DataSource = RealTimeObservationService.FindDataSource<T>(value);
        }

        // setting the data source moves the new observation subscription to it
        private DataSource<T> DataSource
        {
            set
            {
                // Assigning the same source again is ignored so the handler is never attached
                // twice.
                if (ReferenceEquals(dataSource, value))
                    return;

                // Detach from the old source before switching so it stops feeding this buffer.
                if (dataSource != null)
                {
                    dataSource.NewObservation -= OnNewObservation;
                }

                dataSource = value;

                if (dataSource != null)
                {
                    dataSource.NewObservation += OnNewObservation;
                }
            }
        }

        // called when a new observation arrives
        private void OnNewObservation(object sender, ObservationEventArgs<T> e)
        {
            // Null observations are dropped so the buffer only holds real samples.
            if (e.Observation != null)
            {
                observationData.Add(e.Observation);
            }
        }

        #region === Public APIs ===

        /// <summary>
        /// Gets the most current observation.
        /// </summary>
        /// <param name="systemTime">System Time for the observation</param>
        /// <param name="maxAge">Max observation age allowed</param>
        /// <returns>The observation at the requested time, or default if none is available</returns>
        public T GetObservation(TimeSpan systemTime, TimeSpan maxAge)
        {
            if (observationData.IsEmpty)
                return default(T);
            // Null in value1 means nothing usable; value2 is set only when the time falls between
            // two samples.
            Interpolate(observationData.ToArray(), systemTime, maxAge, out var value1, out var value2);
            if (value1 == null)
                return default(T);
            return value2 != null ? value1.Lerp(value2, systemTime) : value1;
        }

        #endregion

        #region === Static Interpolation ==

        private static void Interpolate(T[] data, TimeSpan systemTime, TimeSpan maxAge, out T value1, out T value2)
        {
            // The binary search needs the buffer sorted by SystemTime. A negative result is the
            // bitwise complement of the insertion point.
            var pos = data.BinarySearch(systemTime, (ts, co) => TimeSpan.Compare(ts, co.SystemTime));

            if (pos >= 0)
            {
                // found exact sample at the requested time
                value1 = data[pos];
                value2 = default(T);
            }
            else
            {
                // did not find exact sample. Index of next greatest node is denoted by complement
                pos = ~pos;
                // A time before the first sample returns that sample unchanged, with no maxAge
                // check.
                if (pos == 0)
                {
                    // we do not have data at time requested earlier than any we have
                    value1 = data[pos];
                    value2 = default(T);
                }
                else if (pos == data.Length)
                {
                    // we should extrapolate from the previous node
                    // extrapolation should only be done up to maxAge
                    var previous = data[data.Length - 1];
                    // Only a time past the newest sample is checked against maxAge, using the age
                    // of that sample.
                    if (previous.Age <= maxAge)
                    {
                        value1 = previous;
                        value2 = default(T);

                    }
                    else
                    {
                        // nothing within max age
                        value1 = default(T);
                        value2 = default(T);
                    }
                }
                else
                {
                    // we should interpolate
                    value1 = data[pos - 1];
                    value2 = data[pos];
                }
            }
        }
        #endregion

        /// <inheritdoc/>
        public void Dispose()
        {
            // Setting the source to null unsubscribes from the current data source, so the source
            // no longer holds a reference to this observer.
            DataSource = null;
        }
    }
}
