/*
 * Computes a randomized exponential delay before a retry, kept between minBackoff and maxBackoff.
 */
using System;

namespace ElleVo.Common.Threading {
    public class ExponentialRetry : IRetryPolicy {
        /// <summary>
        /// Each thread creates its own Random on first use, since Random is not designed for
        /// concurrent use.
        /// </summary>
        [ThreadStatic]
        private static Random r;

        private TimeSpan minBackoff;
        private TimeSpan maxBackoff;
        private TimeSpan deltaBackoff;

        public ExponentialRetry(TimeSpan minBackoff, TimeSpan maxBackoff, TimeSpan deltaBackoff) {
            this.minBackoff = minBackoff;
            this.maxBackoff = maxBackoff;
            this.deltaBackoff = deltaBackoff;
        }

        public TimeSpan NextRetryInterval(int currentRetryCount) {
            if (r == null) {
                r = new Random();
            }

            // The jitter is drawn from 80% up to just under 120% of deltaBackoff and scaled by 2^n
            // − 1. With delta 1000 ms and n = 3, 7 × (800..1199) ms is added to minBackoff and
            // then capped at maxBackoff; n = 0 gives exactly minBackoff.
            var backoff = (Math.Pow(2.0, currentRetryCount) - 1.0) * r.Next((int)(this.deltaBackoff.TotalMilliseconds * 0.8), (int)(this.deltaBackoff.TotalMilliseconds * 1.2));
            if (backoff >= 0.0) {
                return TimeSpan.FromMilliseconds(Math.Min(this.maxBackoff.TotalMilliseconds, this.minBackoff.TotalMilliseconds + backoff));
            }
            // A negative backoff, such as one from a negative retry count, returns maxBackoff.
            return this.maxBackoff;
        }
    }
}
