/*
 * Runs a link's job on a repeating schedule driven by one System.Threading.Timer, which is
 * re-armed after each job ends. A tick claims jobInProgress, asks the subclass for a job through
 * CreateJob and queues it. The completion and failure overrides then reload the timer with
 * updateInterval. UpdateNow, enabling the link and changing the interval each arm an immediate
 * tick.
 */
using ElleVo.Common.Time;
using System;
using System.Threading;

namespace ElleVo.NetworkService.DataLinks.Models
{
    public abstract class PeriodicDataLink : PublishingDataLink
    {
        readonly Timer queryTimer;

        protected PeriodicDataLink(IJobRunner jobRunner)
            : base(jobRunner)
        {
            // Created without a due time, so no tick happens until LoadTimer arms it.
            queryTimer = new Timer(OnQueryTimerTick);
            // Overrides the 2.5 s default set by PublishingDataLink's constructor, which runs
            // first.
            updateInterval = Constants.Never;
        }

        #region Timer
        public override void UpdateNow()
        {
            LoadTimer(TimeSpan.Zero);
        }

        /// <summary>
        /// Replaces the base message update: enabling asks for an immediate run, and a disabled
        /// state is handled by the next tick.
        /// </summary>
        protected override void OnIsEnabledChanged()
        {
            if (IsEnabled)
            {
                UpdateNow();
            }
        }

        void OnQueryTimerTick(object state)
        {
            // A disabled tick records the state and arms nothing, so ticks stop until re-enabling
            // calls UpdateNow.
            if (!isEnabled)
            {
                lastMessage = "Disabled";
                lastUpdateTime = TimeController.SystemNow;
                nextUpdateTime = null; // this reflects the Disabled state
                return;
            }

            // if we are still working on the last job, ignore this timer tick
            if (Interlocked.CompareExchange(ref jobInProgress, 1, 0) == 0)
            {
                try
                {
                    var job = CreateJob();
                    if (job == null)
                    {
                        Interlocked.Exchange(ref jobInProgress, 0); // createJob isn't a job, so reset jobInProgress
                        return;
                    }

                    // Set only when a job is actually queued, and set before the queue call so
                    // that completion can copy it into lastSuccessTime.
                    lastUpdateTime = TimeController.SystemNow;

                    jobRunner.AddJob(job);
                }
                catch (Exception ex)
                {
                    HandleJobException(ex);
                }
            }
        }
        #endregion

        protected override void OnUpdateIntervalChanged()
        {
            // setting the interval to a new value restarts the timer
            UpdateNow();
        }

        protected abstract Job CreateJob();

        protected override void HandleJobCompleted()
        {
            // The base call must come first: it resets jobInProgress, and LoadTimer does nothing
            // while that flag is 1.
            base.HandleJobCompleted();
            LoadTimer(null);
        }

        protected override void HandleJobException(Exception ex)
        {
            // Same order as on completion: the flag is cleared by the base before the timer is
            // reloaded.
            base.HandleJobException(ex);

            LoadTimer(null);
        }

        protected void CancelTimer()
        {
            if (Equals(cleanupCount, 0))
            {
                queryTimer.Change(Constants.Never, Constants.Never);
                nextUpdateTime = null;
            }
        }

        protected void LoadTimer(TimeSpan? delay = null)
        {
            // Both guards skip arming. While a job runs, its handler reloads the timer; after
            // Cleanup, the timer is being disposed. A null delay means the configured
            // updateInterval.
            if (Equals(jobInProgress, 0) && Equals(cleanupCount, 0))
            {
                var delayToUse = delay ?? updateInterval;

                try
                {
                    queryTimer.Change(delayToUse, Constants.Never);
                    nextUpdateTime = TimeController.SystemNow + delayToUse;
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
