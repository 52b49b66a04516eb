namespace ElleVo.BigTextView.Models
{
    using ElleVo.Common.Helpers;
    using ElleVo.Common.Time;
    using System;
    using System.Threading;

    /// <summary>
    /// Present time of the day
    /// </summary>
    /// <seealso cref="ElleVo.BigTextView.Models.TextItem" />
    internal class SystemTextItem : TextItem, IDisposable
    {
        /// <summary>
        /// The system time text
        /// </summary>
        private SystemTimeText systemTimeText;
        /// <summary>
        /// Fixed identifier for the System category, so item names built under it stay the same
        /// across runs and saved references to them keep resolving.
        /// </summary>
        private static readonly Guid SystemId = new Guid("68CF9EEC-0ED5-47C0-9573-CE8D0D29DB58");
        private static readonly TimeSpan UpdateInterval = TimeSpan.FromMilliseconds(500);
        private Timer timer;
        private int inTimerCallback;

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemTextItem"/> class.
        /// </summary>
        public SystemTextItem()
            : base(new UniqueCategory("System", SystemId))
        {
            // Time Text Item
            this.systemTimeText = new SystemTimeText(UniqueName.CreateForNamespace(this.Id, "Time"));
            this.AddItem(this.systemTimeText);

            // The callback runs on a thread-pool thread every 500 ms, with the first tick 500 ms
            // after construction, until the item is disposed.
            this.timer = new Timer((s) => { this.UpdateData(); }, null, UpdateInterval, UpdateInterval);
        }

        /// <summary>
        /// Updates the data.
        /// </summary>
        private void UpdateData()
        {
            // Guards against overlapping ticks. If the previous callback is still running, this
            // tick is dropped rather than queued.
            if ( Interlocked.Exchange(ref this.inTimerCallback, 1) != 0 )
            {
                return;
            }

            try
            {
                TimeSpan systemTime = TimeController.SystemNow;
                this.systemTimeText.UpdateData(systemTime);
            }
            finally
            {
                // Cleared in finally so that a throwing update cannot block every later tick.
                Interlocked.Exchange(ref this.inTimerCallback, 0);
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or
        /// resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Timer t = this.timer;
            // Only the caller that swaps the field to null disposes the timer, so repeated or
            // concurrent Dispose calls release it once. Calling Dispose again is a no-op.
            if ( t != null && Interlocked.CompareExchange(ref this.timer, null, t) == t )
            {
                t.Dispose();
            }
        }
    }
}
