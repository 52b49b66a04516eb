using System;
using System.Threading;
using System.Windows.Threading;
using Caliburn.Micro;

namespace ElleVo.Framework
{
    /// <summary>
    /// Represents a screen that updates periodically
    /// </summary>
    public abstract class PeriodicScreen : Screen, IUpdate
    {
        /// <summary>
        /// Set by RunContinuous. While true, activation no longer starts updating and deactivation
        /// stops it only on close.
        /// </summary>
        private bool isAlwaysActive;

        /// <summary>
        /// When overridden in a derived class, handles starting updating
        /// </summary>
        public abstract void StartPeriodic();

        /// <summary>
        /// When overridden in a derived class, handles stopping updating
        /// </summary>
        public abstract void StopPeriodic();

        /// <summary>
        /// When overridden in a derived class, handles performing the updating
        /// </summary>
        public abstract void Update();

        /// <summary>
        /// Initializes a new instance of <see cref="PeriodicScreen"/>
        /// </summary>
        protected PeriodicScreen()
        {
            // Derived classes read Period when StartPeriodic runs, so a change takes effect only
            // on the next start.
            Period = TimeSpan.FromSeconds(1);
        }

        /// <summary>
        /// Fluent-style start and forces continuous updating, regardless of activation state
        /// Forces continuous updating mode, which will not stop when deactivated
        /// </summary>
        public PeriodicScreen RunContinuous()
        {
            // The flag is set before starting so that a later OnActivate does not start updating a
            // second time.
            isAlwaysActive = true;
            StartPeriodic();
            return this;
        }

        /// <summary>
        /// Gets or sets the period
        /// </summary>
        public TimeSpan Period { get; set; }

        /// <summary>
        /// Handles Activation
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            if (!isAlwaysActive)
                StartPeriodic();
        }

        /// <summary>
        /// Handles Deactivation
        /// </summary>
        /// <param name="close"></param>
        protected override void OnDeactivate(bool close)
        {
            // Normal screens stop on every deactivation, while continuous screens stop only when
            // closed.
            if (!isAlwaysActive) 
                StopPeriodic();
            else if (close)
                StopPeriodic();
            base.OnDeactivate(close);
        }
    }

    /// <summary>
    /// Represents a periodic screen that updates from a background thread
    /// </summary>
    public abstract class BackgroundPeriodicScreen : PeriodicScreen
    {
        private Timer timer;

        /// <summary>
        /// Handles starting the timer
        /// </summary>
        public override void StartPeriodic()
        {
            // A due time of zero fires at once, then every Period on thread-pool threads. Update
            // runs off the UI thread and can overlap itself if it takes longer than Period.
            timer = new Timer(DoUpdate, null, TimeSpan.Zero, Period);
        }

        /// <summary>
        /// Handles stopping the timer
        /// </summary>
        public override void StopPeriodic()
        {
            if (timer != null)
            {
                // Dispose prevents further callbacks, but a callback already running may still
                // finish afterwards.
                timer.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// Handes performing the update
        /// </summary>
        /// <param name="state"></param>
        private void DoUpdate(object state)
        {
            Update();
        }
    }

    /// <summary>
    /// Represents a periodic screen that updates from the ui thread
    /// </summary>
    public abstract class DispatcherPeriodicScreen : PeriodicScreen
    {
        private DispatcherTimer timer;
        /// <summary>
        /// 1 while Update is running from a tick, 0 otherwise. Changed only through Interlocked.
        /// </summary>
        private int updateInProgress;

        /// <summary>
        /// Handles performing an initial update and starting the timer.
        /// </summary>
        public override void StartPeriodic()
        {
            // Runs one Update synchronously so data shows before the first tick, which comes one
            // Period later. Failures are swallowed so the timer still starts.
            try        // Update once at startup
            {
                this.Update();
            }
            catch
            {
            }

            // A DispatcherTimer ticks on the dispatcher of the creating thread, so StartPeriodic
            // must be called on the UI thread.
            this.timer = new DispatcherTimer { Interval = this.Period };
            this.timer.Tick += this.DispatcherTimerTick;
            this.timer.Start();
        }

        /// <summary>
        /// Handles stopping the timer.
        /// </summary>
        public override void StopPeriodic()
        {
            if (this.timer != null)                                                     // Stop updating
            {
                // Detaching the handler releases the timer's reference to this screen, and no
                // further ticks reach it.
                this.timer.Tick -= DispatcherTimerTick;
                this.timer.Stop();
                this.timer = null;
            }
        }

        /// <summary>
        /// Handles the dispatcher clock tick.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void DispatcherTimerTick(object sender, EventArgs e)
        {
            // Skips the tick if an earlier Update is still running. On one dispatcher thread this
            // happens only when Update pumps messages.
            if (Interlocked.CompareExchange(ref this.updateInProgress, 1, 0) != 0) return;
            try
            {
                this.Update();
            }
            catch
            {
            }
            finally
            {
                // Reset in finally so a failed Update does not block all later ticks.
                Interlocked.Exchange(ref this.updateInProgress, 0);
            }
        }
    }
}
