/*
 * Provides tools that refresh their data repeatedly: PeriodicTool declares the UpdateData hook,
 * and BackgroundPeriodicTool drives it from a thread-pool timer. The timer is rearmed as a
 * one-shot after each run, so runs never overlap. Start and Stop control the timer, and closing
 * the tool disposes it.
 */
using System;
using System.Threading;

namespace ElleVo.Framework
{
    public abstract class PeriodicTool : Tool
    {
        protected PeriodicTool()
        {
        }

        protected PeriodicTool(Guid contentId) : base(contentId)
        {
        }

        protected abstract void UpdateData();
    }

    public abstract class BackgroundPeriodicTool : PeriodicTool
    {
        private int period = 1000;
        protected Timer timer;

        protected BackgroundPeriodicTool()
        {
            // The Timer(callback) constructor leaves the timer unarmed, so nothing runs until
            // Start is called.
            this.timer = new Timer(this.UpdateData);
        }

        protected BackgroundPeriodicTool(Guid contentId)
            : base(contentId)
        {
            this.timer = new Timer(this.UpdateData);
        }

        public bool Start(int period = 1000, int dueTime = 1000)
        {
            this.period = period;
            // The timer fires once at dueTime, and the period applies only when each tick rearms
            // itself; for example, Start(500, 0) runs at once and then 500 ms after each run ends.
            return this.timer != null && this.timer.Change(dueTime, Timeout.Infinite);
        }

        public bool Stop()
        {
            return timer != null && timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        protected void UpdateData(object state)
        {
            // Exceptions are swallowed so that a failing update still reaches the rearm below.
            try
            {
                this.UpdateData();
            }
            catch
            {
                // ignored
            }
            // A local copy is taken because OnDeactivate can null the field from another thread
            // between the check and the call.
            var t = this.timer;
            if (t != null)
            {
                try
                {
                    t.Change(this.period, Timeout.Infinite);
                }
                catch (ObjectDisposedException)
                {
                    // closed while this tick was finishing
                }
            }
        }

        protected override void OnDeactivate(bool close)
        {
            if (close && this.timer != null)
            {
                this.timer.Dispose();
                this.timer = null;
            }
            base.OnDeactivate(close);
        }
    }
}
