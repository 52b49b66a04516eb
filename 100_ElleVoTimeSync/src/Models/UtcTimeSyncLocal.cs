/*
 * A time-sync strategy that, once per second on a timer, pairs TimeController.SystemNow with
 * DateTime.UtcNow and passes the pair to the owning UtcTimeSync as a sample.
 */
using System;
using System.Threading;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Time;
using ElleVo.Common.Helpers;

namespace ElleVo.TimeSync.Models
{
    internal class UtcTimeSyncLocal : UtcTimeSyncStrategy
    {
        private static readonly TimeSpan SampleInterval = TimeSpan.FromSeconds(1);
        /// <summary>
        /// A period of -1 ms is Timeout.Infinite, which Dispose uses to stop the timer.
        /// </summary>
        private static readonly TimeSpan Never = TimeSpan.FromMilliseconds(-1);
        private readonly Timer timer;

        public UtcTimeSyncLocal(UtcTimeSync utcTimeSync)
            : base(utcTimeSync)
        {
            // Sampling starts at construction, with the first tick one second later, and does not
            // wait for Load.
            timer = new Timer(UpdateData, null, SampleInterval, SampleInterval);

            UtcSyncMethod = UtcSyncMethod.Local;
        }

        /// <summary>
        /// Exceptions are swallowed here because an unhandled exception in a Timer callback would
        /// end the process.
        /// </summary>
        private void UpdateData(object state)
        {
            try
            {
                var systemTime = TimeController.SystemNow;
                var utcTime = DateTime.UtcNow;

                UtcTimeSync.AddSample(new UtcTimeSample
                {
                    SystemTime = systemTime,
                    UtcTime = utcTime
                });
            }
            catch { }
        }

        public override void Dispose()
        {
            // Stops further ticks before disposing. A callback that is already running may still
            // finish.
            timer.Change(Never, Never);
            timer.Dispose();
        }
    }
}
