/*
 * Base for data links that expose status but run no update work of their own. It holds no job
 * runner or timer, only the fields behind the IDataLink status properties, which subclasses set.
 * Its XML form is an empty element, and loading ignores the element. Cleanup detaches
 * ConfigChanged subscribers and runs OnCleanup only on the first call.
 */
using ElleVo.Common.Time;
using System;
using System.Threading;
using System.Xml.Linq;

namespace ElleVo.NetworkService.DataLinks.Models
{
    /// <summary>
    /// Remote data links cannot be responsible for the load of updates.
    /// </summary>
    public abstract class RemoteDataLink : IDataLink
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract string Description { get; }

        /// <inheritdoc/>
        public virtual XElement ToXElement(XName name)
        {
            // Only the element name is written; no status or settings are saved.
            var retval = new XElement(name);
            return retval;
        }

        /// <inheritdoc/>
        public virtual void FromXElement(XElement element)
        {
        }

        protected bool isLinkOk;
        protected string lastMessage;
        protected int failureCount;
        /// <summary>
        /// Backs LastUpdateTime and stays null until a subclass assigns it.
        /// </summary>
        protected TimeSpan? lastUpateTime;
        protected bool traceSuccess;
        protected bool traceFailure = true;

        protected int cleanupCount;

        protected abstract void OnCleanup();

        protected RemoteDataLink()
        {
            isLinkOk = false;
            lastMessage = string.Empty;
            failureCount = 0;
            lastUpateTime = null;
        }

        #region interface
        public int FailureCount
        {
            get { return failureCount; }
        }
        public TimeSpan? LastUpdateTime
        {
            get { return lastUpateTime; }
        }
        public bool IsLinkOk
        {
            get { return isLinkOk; }
        }
        public string LastMessage
        {
            get { return lastMessage; }
        }
        #endregion

        public event EventHandler ConfigChanged;

        protected void NotifyConfigChanged()
        {
            var handler = ConfigChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public void Cleanup()
        {
            // The first caller gets 1 and cleans up; any later call only increments cleanupCount.
            if (Interlocked.Increment(ref cleanupCount) == 1)
            {
                ConfigChanged = null;

                OnCleanup();
            }
        }
    }
}
