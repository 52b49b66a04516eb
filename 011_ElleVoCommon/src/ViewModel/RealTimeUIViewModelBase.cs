/*
 * Drives periodic refreshes on the WPF dispatcher. Start sets the interval and starts a lazily
 * created DispatcherTimer whose Tick calls the subclass's UpdateData, and Stop halts that timer.
 * Because ticks run on the dispatcher thread, UpdateData can set bound properties directly. Any
 * exception it throws is swallowed, so the timer keeps ticking.
 */
using System;
using System.Windows.Threading;

namespace ElleVo.Common.ViewModel
{
    public abstract class RealTimeUIViewModelBase : RealTimeViewModelBase
    {
        public RealTimeUIViewModelBase() : base()
        {

        }

        public RealTimeUIViewModelBase(int interval)
        {
            UpdateInterval = interval;
        }

        #region Start | Stop

        public override void Stop()
        {
            DispatcherTimer.Stop();
        }

        public override void Start()
        {
            Start(UpdateInterval);
        }

        public override void Start(int interval)
        {
            UpdateInterval = interval;
            DispatcherTimer.Interval = TimeSpan.FromMilliseconds(UpdateInterval);
            DispatcherTimer.Start();
        }
        #endregion

        private DispatcherTimer dispatcherTimer;

        /// <summary>
        /// A DispatcherTimer created with the parameterless constructor binds to the dispatcher of
        /// the thread that creates it, so the first Start or Stop should run on the UI thread.
        /// </summary>
        private DispatcherTimer DispatcherTimer
        {
            get
            {
                if (dispatcherTimer == null)
                {
                    dispatcherTimer = new DispatcherTimer();
                    dispatcherTimer.Interval = TimeSpan.FromMilliseconds(UpdateInterval);
                    dispatcherTimer.Tick += DispatcherTimerTick;
                }
                return dispatcherTimer;
            }
        }

        private void DispatcherTimerTick(object sender, EventArgs e)
        {
            try
            {
                UpdateData();
            }
            catch
            {
                //Do Nothing
            }
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            if (dispatcherTimer != null)
            {
                // Unhooking Tick before dropping the reference stops any further UpdateData calls
                // after disposal.
                dispatcherTimer.Tick -= DispatcherTimerTick;
                dispatcherTimer.Stop();
                dispatcherTimer = null;
            }
        }

    }

}
