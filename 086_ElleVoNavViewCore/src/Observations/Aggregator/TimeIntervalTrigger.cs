/*
 * Keeps the first value in each new time bucket, the timestamp's ticks divided by the interval's;
 * a zero or negative interval keeps everything.
 */
using System;

namespace ElleVo.NavViewCore.Observations.Aggregator
{
    public class TimeIntervalTrigger<T> : IDecimationStrategy<T>
    {
        private readonly Func<T, TimeSpan> selector;
        TimeSpan interval;
        int lastInterval;

        public TimeIntervalTrigger(Func<T, TimeSpan> selector, TimeSpan interval)
        {
            this.selector = selector;
            this.interval = interval;
            // Starting at bucket 0 drops values in the first interval: with interval 1s, times
            // 0.5, 1.2, 1.8, 2.1 keep only 1.2 and 2.1.
            lastInterval = 0;
        }

        public bool AcceptValue(T value)
        {
            TimeSpan timestamp = selector(value);
            if (interval.Ticks > 0)
            {
                int intervalNum = (int)(timestamp.Ticks / interval.Ticks);
                if (lastInterval != intervalNum)
                {
                    lastInterval = intervalNum;
                    return true;
                }

                // decimate if within current time interval
                return false;
            }

            // no decimation
            return true;
        }
    }

}
