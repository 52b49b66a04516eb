/*
 * Base for data links that run their own update work. It queues jobs on an IJobRunner and keeps
 * the shared status fields that the completion and failure handlers update. Each job is wrapped
 * with the caller's callbacks or, by default, with HandleJobCompleted and HandleJobException.
 * Those handlers clear the jobInProgress flag, adjust failureCount and lastMessage, and trace only
 * when IsLinkOk changes. Configuration round-trips through ToXElement and FromXElement, and
 * IsEnabled changes raise ConfigChanged. Cleanup runs OnCleanup once and detaches ConfigChanged
 * subscribers, and the shown subclasses read cleanupCount to stop scheduling afterwards.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using System;
using System.Diagnostics;
using System.Threading;
using System.Xml.Linq;

namespace ElleVo.NetworkService.DataLinks.Models
{
    public abstract class MasterDataLink : IMasterDataLink
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract string Description { get; }

        /// <inheritdoc/>
        public virtual XElement ToXElement(XName name)
        {
            // Writes Id and Name as attributes and IsEnabled as a child element; FromXElement
            // reads back only IsEnabled.
            var retval = new XElement(name,
                    new XAttribute("Id", Id),
                    new XAttribute("Name", Name),
                    new XElement("IsEnabled", IsEnabled));
            return retval;
        }

        /// <inheritdoc/>
        public virtual void FromXElement(XElement element)
        {
            if (element == null)
                return;
            // A missing IsEnabled element converts to null and keeps the current value. A present
            // one goes through the property setter, so an actual change raises ConfigChanged.
            IsEnabled = (bool?)element.Element("IsEnabled") ?? isEnabled;
        }

        protected IJobRunner jobRunner;
        protected string lastMessage;
        protected int failureCount;
        /// <summary>
        /// Used as a 0/1 flag through Interlocked: the subclass timer ticks set it to 1 before
        /// queueing a job, and both job handlers reset it to 0.
        /// </summary>
        protected int jobInProgress;
        protected TimeSpan? lastUpdateTime;
        protected TimeSpan? lastSuccessTime;
        protected TimeSpan? nextUpdateTime;
        protected bool isEnabled;
        protected bool traceSuccess;
        protected bool traceFailure = true;

        protected int cleanupCount;

        protected abstract void OnCleanup();

        protected MasterDataLink(IJobRunner jobRunner)
        {
            if (jobRunner == null)
            {
                throw new ArgumentNullException();
            }
            this.jobRunner = jobRunner;
            IsLinkOk = false;
            lastMessage = string.Empty;
            failureCount = 0;
            jobInProgress = 0;
            isEnabled = true;
            lastUpdateTime = null;
            lastSuccessTime = null;
        }

        #region Properties
        public TimeSpan? LastUpdateTime
        {
            get { return lastUpdateTime; }
        }
        public TimeSpan? NextUpdateTime
        {
            get { return nextUpdateTime; }
        }
        public int FailureCount
        {
            get { return failureCount; }
        }
        public bool IsLinkOk { get; protected set; }
        public string LastMessage
        {
            get { return lastMessage; }
        }
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                // Assigning the current value does nothing, so OnIsEnabledChanged and then
                // ConfigChanged fire only on a real change.
                if (isEnabled == value)
                    return;
                isEnabled = value;
                OnIsEnabledChanged();
                NotifyConfigChanged();
            }
        }
        protected virtual void OnIsEnabledChanged()
        {
            lastMessage = isEnabled ? "Enabled" : "Disabled";
        }
        #endregion

        protected bool SetLinkStatusAndReportIfChanged(bool newLinkStatus)
        {
            // Returns true only on a transition, so the handlers trace once per change of link
            // state rather than after every job.
            if (IsLinkOk == newLinkStatus)
                return false;
            IsLinkOk = newLinkStatus;
            return true;
        }

        public virtual void UpdateNow()
        {
            lastUpdateTime = null;
        }

        public void AddJob(
            Action<CancellationToken> work,
            Action onCompleted = null,
            Action<Exception> onError = null)
        {
            // Null callbacks fall back to this class's handlers. Passing your own completion or
            // error callback skips the flag reset and status bookkeeping that those handlers do.
            jobRunner.AddJob(
                new JobEx(work,
                    onCompleted ?? HandleJobCompleted,
                    onError ?? HandleJobException));
        }

        public void AddAsyncJob(
            Func<CancellationToken, System.Threading.Tasks.Task> work,
            Action onCompleted = null,
            Action<Exception> onError = null)
        {
            jobRunner.AddJob(
                new JobExAsync(work,
                    onCompleted ?? HandleJobCompleted,
                    onError ?? HandleJobException));
        }

        public void AddJob<T>(
            Action<T, CancellationToken> work,
            T args,
            Action onCompleted = null,
            Action<Exception> onError = null)
        {
            jobRunner.AddJob(
                new JobEx<T>(work, args,
                    onCompleted ?? HandleJobCompleted,
                    onError ?? HandleJobException));
        }

        protected virtual void HandleJobCompleted()
        {
            // Resets the flag first, so a subclass override that reschedules after calling this
            // method sees no job in progress.
            Interlocked.Exchange(ref jobInProgress, 0);

            failureCount = 0;
            // In the shown subclasses, lastUpdateTime is set when the job is queued, so this
            // records the start of the last successful run rather than its finish.
            lastSuccessTime = lastUpdateTime;
            lastMessage += " Success.";
            if (SetLinkStatusAndReportIfChanged(true))
            {
                Trace.WriteLine(lastMessage);
            }
        }

        protected virtual void HandleJobException(Exception ex)
        {
            Interlocked.Exchange(ref jobInProgress, 0);

            failureCount++;
            lastMessage += " Failure. " + ex.Message;
            if (SetLinkStatusAndReportIfChanged(false))
            {
                Trace.WriteLine(lastMessage);
            }
        }

        public event EventHandler ConfigChanged;

        protected void NotifyConfigChanged()
        {
            // Copies the delegate first, so a concurrent Cleanup that clears ConfigChanged cannot
            // null it between the check and the call.
            var handler = ConfigChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        // We observed the crashes in calls to Cleanup().  So we are trying to avoid multithreaded crash
        // by token out ConfigChanged, which has the only callbacks to our methods, and ensuring that
        // Cleanup is only called once.

        public void Cleanup()
        {
            // Only the first call sees 1; a second call gets 2 and returns. In both cases
            // cleanupCount stays non-zero, which is what the subclass timer checks test.
            if (Interlocked.Increment(ref cleanupCount) == 1)
            {
                ConfigChanged = null;

                OnCleanup();
            }
        }
    }
}
