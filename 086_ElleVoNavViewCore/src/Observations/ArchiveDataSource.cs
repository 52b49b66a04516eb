/*
 * Keeps a bounded history of published observations next to the normal event publishing inherited
 * from DataSource<T>, and answers lookups by system time. Publish appends each non-null
 * observation to a fixed-size circular queue and feeds its system time into an update-rate
 * monitor. GetObservation searches that queue and returns one of three things: an exact match, a
 * value interpolated between the two samples around the requested time, or a single neighbour that
 * passes an age limit.
 */
using System;
using ElleVo.Common.Collections;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Helpers;

namespace ElleVo.NavViewCore.Observations
{
    public class ArchiveDataSource<T> : DataSource<T>
        where T : Observation, ILerp<T>
    {
        /// <summary>
        /// Capacities given to the constructor or to ResizeArchiveData are clamped into this range,
        /// so a request of 1 becomes 5 and a request of 10000 becomes 2500.
        /// </summary>
        private const int MinCapacity = 5;
        private const int MaxCapacity = 2500;

        private long _cacheHitCount;
        private long _cacheMissCount;

        private readonly UpdateRateMonitor _updateRateMonitor = new UpdateRateMonitor();

        public ArchiveDataSource(IUniqueName source,
                                 int capacity,
                                 IXSerializable configSerializer = null)
            : base(source, configSerializer)
        {
            ArchiveData = new FixedSizeCircularQueue<T>(MathHelpers.Clamp(capacity, MinCapacity, MaxCapacity));
        }

        public FixedSizeCircularQueue<T> ArchiveData { get; private set; }

        /// <summary>
        /// Builds a new queue instead of resizing the old one, so every archived sample is dropped
        /// and lookups return default until new observations arrive.
        /// </summary>
        public void ResizeArchiveData(int capacity)
        {
            ArchiveData = new FixedSizeCircularQueue<T>(MathHelpers.Clamp(capacity, MinCapacity, MaxCapacity));
        }

        public override void Publish(T observation)
        {
            // The sample is stored before the publishing-disabled check in the base
            // class, so disabled observations are still archived. Null observations are
            // only passed on to the base class.
            if (observation != null)
            {
                ArchiveData.AddLast(observation);
            }
            base.Publish(observation);

            if (observation != null)
            {
                _updateRateMonitor.AddItem(observation.SystemTime);
            }
        }

        public T GetObservation(TimeSpan? systemTime = null, TimeSpan? maxAge = null)
        {
            // no data is found
            if (ArchiveData.Count == 0)
            {
                return default(T);
            }

            // no value is specified just return the current observation
            if (!systemTime.HasValue)
            {
                // Without a requested time the newest sample is returned, and maxAge is not
                // applied.
                return ArchiveData?.PeekLast();
            }

            T first;
            T next;
            // The comparer orders samples by SystemTime. A true result means an exact hit held in
            // first; otherwise first and next are the samples used on either side of the requested
            // time.
            var result = ArchiveData.BinarySearch<TimeSpan>(systemTime.Value,
                                (co, ts) => ts.CompareTo(co.SystemTime),
                                out first,
                                out next);

            return EvaluateBinarySearchResult(result, first, next, systemTime.Value, maxAge);
        }

        private T EvaluateBinarySearchResult(bool result, T first, T next, TimeSpan systemTime, TimeSpan? maxAge = null)
        {
            if (result)
            {
                return first;
            }

            if (first != null && next != null)
            {
                return first.Lerp(next, systemTime);
            }

            if (first != null)
            {
                // With no maxAge the limit is TimeSpan.MaxValue, so the sample is accepted at
                // almost any age; with maxAge 2 s, a sample aged 3 s yields default.
                return first.Age < maxAge.GetValueOrDefault(TimeSpan.MaxValue) ? first : default(T);
            }

            // Unlike the first-only case, a sample found only in next needs an explicit maxAge and
            // passes on equality; with maxAge null this returns default.
            return (maxAge.HasValue && next.Age <= maxAge.Value) ? next : default(T);
        }
    }
}
