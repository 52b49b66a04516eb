/*
 * Keeps one list of items with a running count and sum of a selected number, giving the same mean,
 * median, variance and histogram figures as Fix but with no rejected list and no change event.
 * Every change and every statistic takes the same lock. Clear resets the running values together
 * with the list so they stay in step with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Common.Fixes
{
    public class SimpleFix<T>
    {
        private int count;

        private double sum;

        private readonly List<T> items = new List<T>();

        private readonly object syncLock = new object();

        public Func<T, double> Selector { get; }

        public SimpleFix(Func<T, double> valueSelector)
        {
            Selector = valueSelector;
        }

        private void AddToStatistics(T item)
        {
            count++;
            sum += Selector.Invoke(item);
        }

        private void RemoveFromStatistics(T item)
        {
            count--;
            sum -= Selector.Invoke(item);
        }

        public void Add(T item)
        {
            lock (syncLock)
            {
                items.Add(item);
                AddToStatistics(item);
            }
        }

        public void Remove(T item)
        {
            lock (syncLock)
            {
                // Only an item actually found is taken out of the sums, so removing an absent item
                // changes nothing.
                if (items.Remove(item))
                {
                    RemoveFromStatistics(item);
                }
            }
        }

        public void Clear()
        {
            lock (syncLock)
            {
                items.Clear();
                count = 0;
                sum = 0.0;
            }
        }

        public void AddRange(IEnumerable<T> items)
        {
            lock (syncLock)
            {
                // The sequence is enumerated twice, so it must give the same items on both passes.
                this.items.AddRange(items);
                foreach (T item in items)
                {
                    AddToStatistics(item);
                }
            }
        }

        public double Average()
        {
            lock (syncLock)
            {
                // Returns NaN when empty, as 0/0 does for doubles.
                return sum / count;
            }
        }

        public double Median()
        {
            lock (syncLock)
            {
                return items.Select(Selector).Median();
            }
        }

        public double Variance()
        {
            // Below two items the n − 1 divisor would be zero, so NaN is returned.
            if (count < 2)
            {
                return double.NaN;
            }

            lock (syncLock)
            {
                double mean = Average();
                // For values 1 and 3 the mean is 2, the squares sum to 1 + 1 = 2 and the variance
                // is 2 / 1 = 2.
                double sumSquares = 0.0;
                foreach (T item in items)
                {
                    sumSquares += (Selector.Invoke(item) - mean) * (Selector.Invoke(item) - mean);
                }

                return sumSquares / (count - 1);
            }
        }

        public double StandardDeviation()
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
                if (items.Count > 1 && numBuckets > 0)
                {
                    return new MathUtils.Histogram(items.Select(Selector), numBuckets, MathUtils.HistogramDataType.Standard);
                }

                return null;
            }
        }
    }
}
