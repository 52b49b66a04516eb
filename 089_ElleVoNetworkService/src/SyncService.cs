/*
 * Runs a sync action on a one-shot timer and retries failures with backoff. A non-zero
 * syncInProgress flag, set atomically, means a sync is pending or running, and while it is set
 * ScheduleResync does nothing. A failure clears the flag, counts the failure and schedules a retry
 * with a delay from RetryOptions bounded by 5 seconds and 2 minutes. A success resets the failure
 * count. Once Dispose has run, no further sync can be scheduled.
 */
using ElleVo.Common.Threading;
using System;
using System.Diagnostics;
using System.Threading;

namespace ElleVo.NetworkService
{
    public class SyncService : IDisposable
    {
        private Action doSync;
        /// <summary>
        /// 0 = idle, 1 = a sync is scheduled or running; changed only through Interlocked.
        /// </summary>
        private int syncInProgress;

        private Timer retryTimer;
        private int failureCount;
        private RetryOptions retryOptions;
        private bool isLinkOk;
        private DateTime lastSuccessTime;
        private DateTime lastFailureTime;
        private string lastMessage;
        /// <summary>
        /// Goes above zero on the first Dispose; ScheduleResync refuses to schedule from then on.
        /// </summary>
        private int cleanupCount;

        public SyncService(Action doSync )
        {
            Name = "--";
            this.doSync = doSync;
            this.retryOptions = new RetryOptions()
            {
                MinBackoff = TimeSpan.FromSeconds(5),
                MaxBackoff = TimeSpan.FromMinutes(2)
            };
            this.retryTimer = new Timer(this.OnDoSync);
        }

        #region Properties

        public String Name { get; set; }
        public bool IsLinkOk => isLinkOk;
        public DateTime LastSuccessTime => lastSuccessTime;
        public DateTime LastFailureTime => lastFailureTime;
        public String LastMessage => lastMessage;

        #endregion
        public void ScheduleResync(TimeSpan? dueTime = null)
        {
            if (dueTime == null)
            {
                dueTime = TimeSpan.Zero;
            }

            try
            {
                // The exchange claims the flag and checks whether it was free, so when two callers
                // race only one sets the timer.
                if (Equals(cleanupCount, 0) && (Interlocked.Exchange(ref syncInProgress, 1) == 0))
                {
                    // Period Never makes the timer fire once; each further run has to be scheduled
                    // again.
                    retryTimer.Change(dueTime.Value, Common.Time.Constants.Never);
                }
            }
            catch
            {
                // If Change throws, for example on a timer already disposed, the flag is released
                // so a later schedule is not blocked for good.
                Interlocked.Exchange(ref syncInProgress, 0);
            }
        }

        private void OnDoSync(object state)
        {
            bool failed = false;
            try
            {
                doSync();

                failureCount = 0;
                lastSuccessTime = DateTime.Now;
                isLinkOk = true;
            }
            catch (Exception ex)
            {
                failed = true;
                Trace.WriteLine($"Failed to sync {Name}: {ex.Message}");

                // The flag is released before rescheduling, because otherwise ScheduleResync would
                // see it set and skip the retry.
                Interlocked.Exchange(ref syncInProgress, 0);
                failureCount += 1;
                lastFailureTime = DateTime.Now;
                lastMessage = ex.Message;
                isLinkOk = false;
                // Example: the first failure passes failureCount 1, and each further failure
                // passes a higher count, within the 5 s to 2 min bounds.
                ScheduleResync(retryOptions.GetTimeToWait(failureCount));
            }
                finally
            {
                // After a failure the retry has already set the flag again, and clearing it here
                // would let another caller move the pending retry timer.
                if (!failed)
                {
                    Interlocked.Exchange(ref syncInProgress, 0);
                }
            }

        }

        public void Dispose()
        {
            // Only the first call disposes the timer, so repeated Dispose calls do nothing more.
            if (Interlocked.Increment(ref cleanupCount) == 1)
            {
                retryTimer.Dispose();
            }
        }

    }
}
