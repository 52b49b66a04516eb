/*
 * A self-updating link that runs a job when its timer fires and, after a failure, retries after a
 * delay that RetryOptions gives for the current failure count. A tick claims jobInProgress and
 * queues the job from CreateJob, and a busy tick polls again after 100 ms. Success goes through
 * MasterDataLink's handler, which resets the flag and the failure count but arms no further tick.
 * The retry settings are saved as a RetryOptions XML child, and any change to them raises
 * ConfigChanged.
 */
using ElleVo.Common.Time;
using ElleVo.Common.Threading;
using System;
using System.Diagnostics;
using System.Threading;
using System.Xml.Linq;

namespace ElleVo.NetworkService.DataLinks.Models
{
    public abstract class ReliableDataLink : MasterDataLink
    {
        RetryOptions retryOptions;
        public RetryOptions RetryOptions
        {
            get { return retryOptions; }
        }

        readonly Timer queryTimer;

        protected ReliableDataLink(IJobRunner jobRunner)
            : base(jobRunner)
        {
            // Created without a due time; nothing runs until UpdateNow or a failure arms it.
            queryTimer = new Timer(OnQueryTimerTick);

            retryOptions = new RetryOptions();
            // Any property change on the retry settings is reported as the link's own
            // ConfigChanged.
            retryOptions.PropertyChanged += (o, e) => 
            {
                NotifyConfigChanged();
            };
        }

        /// <inheritdoc/>
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(RetryOptions.ToXElement("RetryOptions"));
            return element;
        }

        /// <inheritdoc/>
        public override void FromXElement(XElement element)
        {
            if (element == null)
                return;
            base.FromXElement(element);
            RetryOptions.FromXElement(element.Element("RetryOptions"));
        }

        public override void UpdateNow()
        {
            LoadTimer(TimeSpan.Zero);
        }

        void OnQueryTimerTick(object state)
        {
            // A disabled tick arms nothing. Re-enabling here only updates the message, so ticks
            // resume on UpdateNow.
            if (!isEnabled)
                return;

            // if we are still working on the last job, ignore this timer tick
            if (Interlocked.CompareExchange(ref jobInProgress, 1, 0) == 0)
            {
                lastUpdateTime = TimeController.SystemNow;

                try
                {
                    // An exception from CreateJob or from queueing goes to HandleJobException,
                    // which clears the flag and arms a retry.
                    jobRunner.AddJob(CreateJob());
                }
                catch (Exception ex)
                {
                    HandleJobException(ex);
                }
            }
            else
            {
                // Busy ticks are not dropped as in PeriodicDataLink; they poll again every 100 ms
                // until the running job ends.
                LoadTimer(TimeSpan.FromMilliseconds(100));
            }
        }

        protected abstract Job CreateJob();

        protected override void HandleJobException(Exception ex)
        {
            // Does not call the base handler. It repeats that bookkeeping with the word Failed and
            // then arms a retry.
            Interlocked.Exchange(ref jobInProgress, 0);

            this.failureCount++;
            lastMessage = $"{lastMessage} Failed. {ex.Message}";
            if (SetLinkStatusAndReportIfChanged(false))
            {
                Trace.WriteLine(lastMessage);
            }
            // failureCount has just been incremented, so the first failure asks for
            // GetTimeToWait(1), the second for GetTimeToWait(2), and so on until a success resets
            // it to 0.
            LoadTimer(retryOptions.GetTimeToWait(failureCount));
        }

        protected void CancelTimer()
        {
            if (Equals(cleanupCount, 0))
            {
                queryTimer.Change(Constants.Never, Constants.Never);
                nextUpdateTime = null;
            }
        }

        protected void LoadTimer(TimeSpan delay)
        {
            // Unlike PeriodicDataLink, there is no jobInProgress check here, because the busy poll
            // arms the timer while the flag is still 1.
            if (Equals(cleanupCount, 0))
            {
                try
                {
                    queryTimer.Change(delay, Constants.Never);
                    nextUpdateTime = TimeController.SystemNow + delay;
                }
                catch (ObjectDisposedException)
                {
                    // Cleanup disposed the timer after the check; nothing left to schedule.
                }
            }
        }

        protected override void OnCleanup()
        {
            queryTimer.Change(Constants.Never, Constants.Never);
            queryTimer.Dispose();
        }
    }
}
