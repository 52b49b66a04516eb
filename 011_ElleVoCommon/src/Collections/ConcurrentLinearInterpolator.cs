using System;
using System.Collections.Generic;

namespace ElleVo.Common.Collections
{
    /// <summary>
    /// A thread-safe, time-ordered buffer of items that returns values linearly interpolated at a
    /// given time. Items older than the maximum age (measured from the newest item) are dropped.
    /// A value that cannot be interpolated (time outside the buffer) is double.NaN.
    /// </summary>
    public class ConcurrentLinearInterpolator<T>
    {
        private readonly Func<T, TimeSpan> timeSelector;
        private readonly TimeSpan maximumAge;
        private readonly List<T> items = new List<T>();
        private readonly object sync = new object();

        public ConcurrentLinearInterpolator(Func<T, TimeSpan> timeSelector, TimeSpan maximumAge)
        {
            this.timeSelector = timeSelector;
            this.maximumAge = maximumAge;
        }

        public void Add(T item)
        {
            lock (sync)
            {
                var time = timeSelector(item);
                var index = items.Count;
                while (index > 0 && timeSelector(items[index - 1]) > time)
                {
                    index--;
                }
                items.Insert(index, item);
                var oldest = timeSelector(items[items.Count - 1]) - maximumAge;
                var remove = 0;
                while (remove < items.Count - 1 && timeSelector(items[remove]) < oldest)
                {
                    remove++;
                }
                items.RemoveRange(0, remove);
            }
        }

        /// <summary>
        /// The value at the given time; isAngle interpolates degrees across the 0/360 wrap.
        /// </summary>
        public double GetInterpolated(TimeSpan time, Func<T, double> valueSelector, bool isAngle)
        {
            lock (sync)
            {
                return TryGetBracket(time, out var before, out var after, out var fraction)
                    ? Interpolate(valueSelector(before), valueSelector(after), fraction, isAngle)
                    : double.NaN;
            }
        }

        /// <summary>
        /// Two values at the given time from the same pair of items.
        /// </summary>
        public Tuple<double, double> GetInterpolated(TimeSpan time, Func<T, double> valueSelector1, bool isAngle1, Func<T, double> valueSelector2, bool isAngle2)
        {
            lock (sync)
            {
                if (!TryGetBracket(time, out var before, out var after, out var fraction))
                {
                    return Tuple.Create(double.NaN, double.NaN);
                }
                return Tuple.Create(
                    Interpolate(valueSelector1(before), valueSelector1(after), fraction, isAngle1),
                    Interpolate(valueSelector2(before), valueSelector2(after), fraction, isAngle2));
            }
        }

        private bool TryGetBracket(TimeSpan time, out T before, out T after, out double fraction)
        {
            before = default;
            after = default;
            fraction = 0;
            for (var i = 0; i < items.Count; i++)
            {
                var itemTime = timeSelector(items[i]);
                if (itemTime == time)
                {
                    before = after = items[i];
                    return true;
                }
                if (itemTime > time)
                {
                    if (i == 0)
                    {
                        return false;
                    }
                    before = items[i - 1];
                    after = items[i];
                    var beforeTime = timeSelector(before);
                    fraction = (time - beforeTime).TotalSeconds / (itemTime - beforeTime).TotalSeconds;
                    return true;
                }
            }
            return false;
        }

        private static double Interpolate(double a, double b, double fraction, bool isAngle)
        {
            if (!isAngle)
            {
                return a + (b - a) * fraction;
            }
            var delta = ((b - a) % 360 + 540) % 360 - 180;
            var value = a + delta * fraction;
            // Kept in the range of the inputs: 0..360 (headings) or -180..180 (longitudes).
            value = (value % 360 + 360) % 360;
            return (a < 0 || b < 0) && value >= 180 ? value - 360 : value;
        }
    }
}
