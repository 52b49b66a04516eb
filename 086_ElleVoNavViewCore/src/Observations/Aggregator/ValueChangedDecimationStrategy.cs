/*
 * Keeps a value when its selected number differs from the last kept one by at least delta, in
 * either direction; the first value is always kept.
 */
using System;

namespace ElleVo.NavViewCore.Observations.Aggregator
{
    public class ValueChangedDecimationStrategy<T> : IDecimationStrategy<T>
    {
        private readonly Func<T, double> selector;
        private readonly double delta;

        private double? previousValue;

        public ValueChangedDecimationStrategy(Func<T, double> selector, double delta)
        {
            this.selector = selector;
            this.delta = delta;
        }

        public bool AcceptValue(T value)
        {
            var v = selector(value);

            // With delta 0 every value passes, since any absolute difference is at least zero.
            var accept = (previousValue.HasValue && Math.Abs(v - previousValue.Value) >= delta) || !previousValue.HasValue;

            // Stored only when accepted: with delta 0.5, the run 10.0, 10.4, 10.8 keeps 10.0 and 10.8.
            if (accept)
                previousValue = v;

            return accept;
        }
    }
}
