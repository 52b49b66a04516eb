/*
 * Runs an async callback repeatedly on a background task, spacing its starts by Interval, until
 * Stop is called or the caller's token is cancelled. Start first cancels any earlier run. It then
 * links a fresh token source to the given token and launches RunLoopAsync, optionally after an
 * initial delay. Stop cancels that source, and the loop ends at its next check or wait.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Time;

namespace ElleVo.Common
{
    public class AsyncProcessingLoop
    {
        private CancellationTokenSource cts;
        public void Start(Func<Task> task, CancellationToken ct, TimeSpan? delayStart = null)
        {
            // Cancels the previous loop so it exits at its next check instead of running alongside
            // the new one.
            Stop();

  
            cts = CancellationTokenSource.CreateLinkedTokenSource(new CancellationToken[] { ct });
            CancellationToken loopToken = cts.Token;

            if (delayStart != null)
            {
                // OnlyOnRanToCompletion means that cancelling during the start delay skips the
                // loop entirely.
                var t = Task.Delay((TimeSpan)delayStart, loopToken).ContinueWith(o => { return RunLoopAsync(task, loopToken); }, TaskContinuationOptions.OnlyOnRanToCompletion);
                Task.Run(() => { return t; }, ct);
            }
            else
            {
                Task.Run(() => { return RunLoopAsync(task, loopToken); }, ct);
            }
        }

        /// <summary>
        /// Runs task repeatedly on a start-to-start schedule of Interval until Stop is called.
        /// </summary>
        public void Start(Func<Task> task)
        {
            Start(task, CancellationToken.None);
        }

        public void Stop()
        {
            if (cts != null)
            {
                cts.Cancel();
                cts = null;
            }
        }

        private async Task RunLoopAsync(Func<Task> task, CancellationToken ct)
        {
            try
            {
                while (!ct.IsCancellationRequested)
                {
                    // The deadline is taken before the task runs, so the task's own run time
                    // counts toward the interval.
                    TimeSpan nextTime = TimeController.SystemNow + Interval;
                    await task();

                    TimeSpan diff = nextTime - TimeController.SystemNow;

                    // Missed slots are skipped after an overrun: with Interval 5s and a 12s task,
                    // diff goes -7s, -2s, then 3s.
                    while(diff <= TimeSpan.Zero)
                    {
                        diff += Interval;
                    }

                    if(diff.TotalMilliseconds > 20)     // no point in chewing a thread slice with less than 20ms
                    {
                        // Cancellation throws here; the empty catch below turns that, or any
                        // exception from task, into a quiet end of the loop.
                        await Task.Delay(diff, ct);
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Must be greater than zero, because the catch-up loop adds it until the wait is positive.
        /// It is read on every cycle, so a change applies to the next one.
        /// </summary>
        public TimeSpan Interval { get; set; } = TimeSpan.FromSeconds(5);
    }
}
