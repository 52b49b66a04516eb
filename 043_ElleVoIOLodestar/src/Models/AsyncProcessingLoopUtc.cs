using System;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Time;

namespace ElleVo.IO.Lodestar.Models
{
    /// <summary>
    /// AsyncProcessingLoopUtc removes all processing queues and runs your task
    /// on a consistent time interval.  Use Start/Stop to control it.
    /// </summary>
    class AsyncProcessingLoopUtc
    {
        public TimeSpan Interval { get; set; } = TimeSpan.FromSeconds(5.0);

        private CancellationTokenSource cts;

        /// <summary>
        /// Starts the periodic task until stopped.  If the task takes longer than 
        /// the interval to complete, the next schedule period will be skipped, and
        /// not queued for processing.
        /// </summary>
        /// <param name="task">task to run</param>
        /// <param name="ct">cancellation token, to stop the repeated processing</param>
        /// <param name="delayStart">optionally delay the first run of the task</param>
        public void Start(Func<Task> task, CancellationToken ct, TimeSpan? delayStart = null)
        {
            cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            // First run is aligned to an Interval boundary: at 12:00:00.4 with a 1 s interval this
            // gives 12:00:01.
            nextTimeUtc = (TimeController.UtcNow + Interval).Truncate(Interval.Ticks);

            if (delayStart != null)
            {
                // Hold on a second!  Wait for my GPS to adjust!
                Task t = Task.Delay(delayStart.Value, cts.Token).ContinueWith(o => RunLoopAsync(task, cts.Token));
                // A delayed start is a continuation on Task.Delay; if the delay is cancelled the
                // loop still starts with a cancelled token and exits at once.
                _ = Task.Run(() => t, ct);
            }
            else
            {
                _ = Task.Run(() => RunLoopAsync(task, cts.Token), ct);
            }
        }

        public void Stop()
        {
            cts?.Cancel();
            cts = null;
        }

        public bool IsRunning => cts != null;

        DateTime nextTimeUtc;
        private async Task RunLoopAsync(Func<Task> task, CancellationToken ct)
        {
            try
            {
                while (!ct.IsCancellationRequested)
                {
                    // Advances one interval before each run, so the target stays on the grid
                    // instead of drifting by the task's run time.
                    nextTimeUtc += Interval;

                    await task();

                    var delta = nextTimeUtc - TimeController.UtcNow;

                    // A run that overran is pushed to the next grid slot; missed periods are
                    // skipped, not caught up.
                    while (delta <= TimeSpan.Zero)
                    {
                        delta += Interval;
                    }

                    // Caps the wait at two intervals, for example after the clock jumps backwards.
                    while (delta.Ticks > (Interval.Ticks * 2))
                    {
                        delta -= Interval;
                    }

                    // Waits of 20 ms or less are skipped and the next run starts at once.
                    if (delta.TotalMilliseconds > 20)
                    {
                        await Task.Delay(delta, ct);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // probably threw a cancellation exception...
            }
            catch (Exception)
            {
                // The periodic work has stopped, so this loop no longer counts as running.
                var current = cts;
                if (current != null && current.Token == ct)
                {
                    cts = null;
                }
                throw;
            }
        }
    }
}
