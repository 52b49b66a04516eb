/*
 * Counts items per whole second of system time. When a new second starts, the finished count goes
 * into a ten-slot circular history and a running sum, and GetUpdateRate divides that sum by the
 * history count.
 */
using System;
using System.Threading;

using ElleVo.Common.Collections;

namespace ElleVo.NavViewCore.Observations
{
    internal class UpdateRateMonitor
    {
        private readonly FixedSizeCircularQueue<long> _history = new FixedSizeCircularQueue<long>(MaxHistoryCount);

        private long _intervalCount;
        private long _currentInterval;
        private long _historySum;

        private const int MaxHistoryCount = 10;

        public void AddItem(TimeSpan systemTime)
        {
            // Truncates to whole seconds, so 12.3 s and 12.9 s share a bucket; seconds with no
            // items push no zero entry.
            var systemTimeSeconds = systemTime.Ticks / TimeSpan.TicksPerSecond;
            if (systemTimeSeconds == _currentInterval)
            {
                Interlocked.Increment(ref _intervalCount);
            }
            else
            {
                _historySum += _intervalCount;
                // The current interval starts at 0, so unless the first item falls in second 0 its
                // arrival pushes an initial count of 0.
                var peekedValue = _history.AddLastWithReturn(_intervalCount);
                _historySum -= peekedValue;

                _currentInterval = systemTimeSeconds;
                _intervalCount = 1;
            }
        }

        public double GetUpdateRate()
        {
            return _history.Count == 0 ? 0 : (double) _historySum/_history.Count;
        }
    }
}
