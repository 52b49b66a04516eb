using System;
using System.Windows.Threading;
using System.Threading;
using ElleVo.Framework.Services;


namespace ElleVo.Framework
{
    /// <summary>
    /// A periodic tool that uses DispatcherTimer to trigger data updates on the UI thread.
    /// </summary>
    public abstract class DispatchPeriodicTool : PeriodicTool
    {
        /// <summary>
        /// Parameterless constructor for Caliburn.Micro framework
        /// </summary>
        protected DispatchPeriodicTool() { }

        /// <summary>
        /// To instantiate the dockable you must supply a unique view guid, if not
        /// supplied the tool will assign a random one to itself.
        /// </summary>
        /// <param name="contentId">view guid</param>
        protected DispatchPeriodicTool(Guid contentId)
            : base(contentId)
        {
        }

        /// <summary>
        /// Created lazily on first use and set back to null on close, so it always goes through the
        /// DispatcherTimer property, which recreates it after a close.
        /// </summary>
        private DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Interval in milliseconds; Start(int) overwrites it, so a later Start() reuses the last
        /// interval given rather than 1000.
        /// </summary>
        private int period = 1000;

        // Prevents reentrant UpdateData() calls if the previous update hasn't
        // finished. Uses Interlocked for atomicity without locking.
        private int updateInProgress;

        /// <summary>
        /// Builds the timer on the calling thread's dispatcher, so first use must happen on the UI
        /// thread for Tick to run there.
        /// </summary>
        private DispatcherTimer DispatcherTimer
        {
            get
            {
                if (dispatcherTimer == null)
                {
                    dispatcherTimer = new DispatcherTimer
                    {
                        Interval = TimeSpan.FromMilliseconds(period)
                    };
                    dispatcherTimer.Tick += DispatcherTimerTick;
                }
                return dispatcherTimer;
            }
        }

        /// <summary>
        /// A nested dispatcher frame (for example a message box inside UpdateData) can pump a Tick
        /// while the previous one is still running; the flag makes that tick return instead of
        /// re-entering.
        /// </summary>
        private void DispatcherTimerTick(object sender, EventArgs e)
        {
            // Skip if the previous tick's UpdateData() hasn't finished yet
            if (Interlocked.CompareExchange(ref updateInProgress, 1, 0) != 0)
            {
                return;
            }

            // Any exception from UpdateData is swallowed, so a failing update never stops the
            // timer; the next tick simply tries again.
            try
            {
                // We are already on the main thread (DispatcherTimer fires on UI thread).
                UpdateData();
            }
            catch
            {
                // Suppress - session/channel could be shut down
            }
            finally
            {
                // Cleared in finally so that one thrown update cannot leave every later tick
                // skipped.
                Interlocked.Exchange(ref updateInProgress, 0);
            }
        }

        /// <summary>
        /// Start the periodic tool with the current update interval (default 1000ms).
        /// </summary>
        public void Start()
        {
            // Uses the stored period, which is 1000 only if Start(int) was never called.
            Start(period);
        }

        /// <summary>
        /// Start the periodic tool with a specific update interval in milliseconds.
        /// </summary>
        /// <param name="interval">Update interval in milliseconds</param>
        public void Start(int interval)
        {
            period = interval;
            // Setting Interval on a running DispatcherTimer restarts its countdown, so calling
            // Start again also works as a change of rate.
            DispatcherTimer.Interval = TimeSpan.FromMilliseconds(period);
            DispatcherTimer.Start();
        }

        /// <summary>
        /// Stop background updates.
        /// </summary>
        public void Stop()
        {
            // Going through the property means Stop after a close creates a fresh, stopped timer
            // rather than failing on null.
            DispatcherTimer.Stop();
        }

        /// <summary>
        /// Only a real close tears down the timer; a plain deactivation leaves it ticking.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                if (dispatcherTimer != null)
                {
                    // Unhooking before dropping the reference keeps a late tick from calling
                    // UpdateData on a closed tool.
                    dispatcherTimer.Tick -= DispatcherTimerTick;
                    dispatcherTimer.Stop();
                    dispatcherTimer = null;
                }
            }
            base.OnDeactivate(close);
        }
    }
}
