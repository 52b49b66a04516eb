/*
 * Computes a jittered exponential backoff: the delay is the minimum plus (2^n − 1) times a random
 * value within about 20% of the delta, capped at the maximum.
 */
using System;
namespace ElleVo.NetworkService.Models
{
    public class ExponentialRetry: IRetryPolicy
    {
        [ThreadStatic]
        static Random r;

        TimeSpan minBackoff;
        TimeSpan maxBackoff;
        TimeSpan deltaBackoff;

        public ExponentialRetry( TimeSpan minBackoff, TimeSpan maxBackoff, TimeSpan deltaBackoff )
        {
            this.minBackoff = minBackoff;
            this.maxBackoff = maxBackoff;
            this.deltaBackoff = deltaBackoff;
        }

        public TimeSpan NextRetryInterval( int currentRetryCount )
        {
            // Each thread lazily creates its own Random, since the field is thread-static.
            ExponentialRetry.r = ExponentialRetry.r ?? new Random();

            // With delta 1000 ms and retry 3, this is 7 × (800..1199) = 5600..8393 ms, while retry
            // 0 adds nothing.
            var nextInterval = ( Math.Pow( 2, currentRetryCount ) - 1 ) *
                ExponentialRetry.r.Next(
                    ( int )( this.deltaBackoff.TotalMilliseconds * 0.8 ),
                    ( int )( this.deltaBackoff.TotalMilliseconds * 1.2 ) );

            // A negative retry count gives a negative product, and those cases return the maximum.
            if( nextInterval >= 0 )
            {
                return TimeSpan.FromMilliseconds(
                    Math.Min( this.maxBackoff.TotalMilliseconds, this.minBackoff.TotalMilliseconds + nextInterval ) );
            }

            return this.maxBackoff;
        }
    }
}
