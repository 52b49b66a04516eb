/*
 * Computes retry delays that grow as 2^n − 1 times a jittered delta, added to MinBackoff and
 * capped at MaxBackoff.
 */
using System;

namespace ElleVo.AppCore.Services.Storage
{
    public class ExponentialRetry : IRetryPolicy
    {
        [ThreadStatic]
        static Random r;

        public ExponentialRetry(TimeSpan minBackoff, TimeSpan maxBackoff, TimeSpan deltaBackoff)
        {
            MinBackoff = minBackoff;
            MaxBackoff = maxBackoff;
            DeltaBackoff = deltaBackoff;
        }

        public TimeSpan MinBackoff { get; set; }

        public TimeSpan MaxBackoff { get; set; }

        public TimeSpan DeltaBackoff { get; set; }

        public TimeSpan NextRetryInterval(int currentRetryCount)
        {
            // A ThreadStatic field gets no per-thread initializer, so each thread creates its own
            // Random lazily on first use.
            r = r ?? new Random();

            // The delta is jittered to between 80% and under 120% of DeltaBackoff; for example
            // delta 1000 ms and retry count 3 give 7 × 800–1199 ms, added to MinBackoff and capped
            // at MaxBackoff. A retry count of 0 gives exactly MinBackoff.
            double incrementDelta = (Math.Pow(2, currentRetryCount) - 1) * 
                r.Next(
                    (int) (DeltaBackoff.TotalMilliseconds * 0.8),
                    (int) (DeltaBackoff.TotalMilliseconds * 1.2));

            if (incrementDelta >= 0)
            {
                return TimeSpan.FromMilliseconds(Math.Min(MaxBackoff.TotalMilliseconds, MinBackoff.TotalMilliseconds + incrementDelta));
            }

            return MaxBackoff;
        }
    }
}
