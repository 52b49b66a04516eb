/*
 * Keeps a set of items split into accepted and rejected lists and reports statistics over the
 * accepted ones, using a selector that maps each item to a number. Add, AddRange, Reject,
 * RejectRange and Accept move items between the lists under one lock. They keep a running count
 * and sum in step through the virtual AddToStatistics and RemoveFromStatistics hooks, which a
 * subclass can extend with its own sums. The mean comes from those running values, while median,
 * variance and histogram walk the accepted list. Most changes raise the Changed event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Common.Fixes
{
    public class Fix<T>
    {
        /// <summary>
        /// This is protected so a subclass can take the same lock around statistics it derives from
        /// its own sums. C# locks are reentrant, so Variance and StandardDeviation can call Average
        /// while already holding it.
        /// </summary>
        protected readonly object syncLock;

        private readonly List<T> acceptedItems;

        private readonly List<T> rejectedItems;

        protected readonly Func<T, double> selector;

        /// <summary>
        /// Tracks the accepted list's size through the statistics hooks and is the divisor for
        /// Average and Variance. AddRejectedRange leaves it untouched because rejected items are
        /// not counted.
        /// </summary>
        protected int count;

        private double sumX;

        public IList<T> AcceptedItems
        {
            get
            {
                lock (syncLock)
                {
                    // Returns a copy, so callers can enumerate it while other threads change the
                    // lists.
                    return acceptedItems.ToList();
                }
            }
        }

        public IList<double> AcceptedValues
        {
            get
            {
                lock (syncLock)
                {
                    return acceptedItems.Select(selector).ToList();
                }
            }
        }

        public int AcceptedCount => acceptedItems.Count;

        public IList<T> RejectedItems
        {
            get
            {
                lock (syncLock)
                {
                    return rejectedItems.ToList();
                }
            }
        }

        public IList<double> RejectedValues
        {
            get
            {
                lock (syncLock)
                {
                    return rejectedItems.Select(selector).ToList();
                }
            }
        }

        public int RejectedCount => rejectedItems.Count;

        public event EventHandler<EventArgs> Changed;

        public Fix(Func<T, double> selector)
        {
            syncLock = new object();
            acceptedItems = new List<T>();
            rejectedItems = new List<T>();
            this.selector = selector;
        }

        public void NotifyChanged()
        {
            // Copying the delegate first stops a concurrent unsubscribe from clearing it between
            // the null check and the call. Any exception a handler throws is swallowed, so it
            // cannot fail the change that raised it, but later handlers in the invocation list are
            // then skipped.
            EventHandler<EventArgs> changed = Changed;
            if (changed != null)
            {
                try
                {
                    changed(this, EventArgs.Empty);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Called while the lock is held. Overrides should call this base so that count and the
        /// linear sum stay correct.
        /// </summary>
        protected virtual void AddToStatistics(T item)
        {
            count++;
            sumX += selector.Invoke(item);
        }

        protected virtual void RemoveFromStatistics(T item)
        {
            count--;
            sumX -= selector.Invoke(item);
        }

        public void Add(T item)
        {
            lock (syncLock)
            {
                acceptedItems.Add(item);
                AddToStatistics(item);
            }

            NotifyChanged();
        }

        public void AddRange(IEnumerable<T> items)
        {
            lock (syncLock)
            {
                acceptedItems.AddRange(items);
                // The sequence is enumerated twice, once to copy and once to update the sums, so
                // it must yield the same items both times.
                foreach (T item in items)
                {
                    AddToStatistics(item);
                }
            }

            NotifyChanged();
        }

        public bool Reject(T item)
        {
            bool rejected = false;
            lock (syncLock)
            {
                // List.Remove takes only the first equal item and returns false when the item is
                // not accepted, in which case nothing moves and no event is raised.
                if (acceptedItems.Remove(item))
                {
                    rejectedItems.Add(item);
                    RemoveFromStatistics(item);
                    rejected = true;
                }
            }

            if (rejected)
            {
                NotifyChanged();
            }

            return rejected;
        }

        public void RejectRange(IEnumerable<T> items)
        {
            lock (syncLock)
            {
                foreach (T item in items)
                {
                    if (acceptedItems.Remove(item))
                    {
                        rejectedItems.Add(item);
                        RemoveFromStatistics(item);
                    }
                }
            }

            NotifyChanged();
        }

        /// <summary>
        /// Puts items straight into the rejected list without touching the statistics, so they can
        /// later be brought in with Accept.
        /// </summary>
        public void AddRejectedRange(IEnumerable<T> items)
        {
            lock (syncLock)
            {
                rejectedItems.AddRange(items);
            }

            NotifyChanged();
        }

        public bool Accept(T item)
        {
            lock (syncLock)
            {
                if (rejectedItems.Remove(item))
                {
                    acceptedItems.Add(item);
                    AddToStatistics(item);
                    NotifyChanged();
                    return true;
                }
            }

            return false;
        }

        public virtual double Average()
        {
            lock (syncLock)
            {
                // With no accepted items this is 0/0, which gives NaN for a double rather than an
                // exception.
                return sumX / count;
            }
        }

        public virtual double Median()
        {
            lock (syncLock)
            {
                return acceptedItems.Select(selector).Median();
            }
        }

        public virtual double Variance()
        {
            // Fewer than two items leave the n − 1 divisor at zero or below, so NaN is returned
            // instead.
            if (count < 2)
            {
                return double.NaN;
            }

            lock (syncLock)
            {
                double mean = Average();
                // Makes a second pass over the list around the mean and divides by n − 1. Values
                // 2, 4 and 6 give mean 4, squares 4 + 0 + 4 = 8 and variance 8 / 2 = 4.
                double sumSquares = 0.0;
                foreach (T acceptedItem in acceptedItems)
                {
                    sumSquares += (selector.Invoke(acceptedItem) - mean) * (selector.Invoke(acceptedItem) - mean);
                }

                return sumSquares / (count - 1);
            }
        }

        public virtual double StandardDeviation()
        {
            lock (syncLock)
            {
                return Math.Sqrt(Variance());
            }
        }

        public MathUtils.Histogram GetHistogram(int numBuckets)
        {
            lock (syncLock)
            {
                // A histogram needs at least two accepted values and at least one bucket;
                // otherwise null is returned.
                if (acceptedItems.Count > 1 && numBuckets > 0)
                {
                    return new MathUtils.Histogram(acceptedItems.Select(selector), numBuckets, MathUtils.HistogramDataType.Standard);
                }

                return null;
            }
        }

        public TimeSeriesData GetTimeSeries(Func<T, TimeSeriesItem> timeSeriesSelector)
        {
            TimeSeriesData timeSeriesData = new TimeSeriesData();
            // Series, mean and deviation are taken under one lock, so all three describe the same
            // accepted set.
            lock (syncLock)
            {
                timeSeriesData.SeriesData = acceptedItems.Select(timeSeriesSelector).ToList();
                timeSeriesData.Average = Average();
                timeSeriesData.StdDev = StandardDeviation();
            }

            return timeSeriesData;
        }
    }
}
