/*
 * Keeps a value only when its selected time is at least interval past the last kept one; the first
 * value is always kept. With interval 1s, times 0, 0.6, 1.2, 1.5, 2.3 keep 0, 1.2 and 2.3.
 */
using System;

namespace ElleVo.NavViewCore.Observations.Aggregator
{
    public class IntervalDecimationStrategy<T> : IDecimationStrategy<T>
    {
        private readonly Func<T, TimeSpan> selector;
        private readonly TimeSpan interval;

        private TimeSpan? previousValue;

        public IntervalDecimationStrategy(Func<T, TimeSpan> selector, TimeSpan interval)
        {
            this.selector = selector;
            this.interval = interval;
        }

        public bool AcceptValue(T value)
        {
            var v = selector(value);

            var accept = !previousValue.HasValue || (previousValue.HasValue && v - previousValue.Value >= interval);

            // Stored only when accepted, so the gap is measured from the last kept value.
            if (accept)
                previousValue = v;

            return accept;
        }
    }
}
