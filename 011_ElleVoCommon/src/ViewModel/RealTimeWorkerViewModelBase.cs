/*
 * Runs UpdateData on thread-pool threads through a one-shot System.Threading.Timer that re-arms
 * itself after each update. Because of this, scheduled runs do not overlap, and each gap is
 * measured from the end of the previous update. Start sets isRunning and arms the timer, and Stop
 * clears isRunning and disarms the timer under syncRoot. The callback re-arms the timer only while
 * isRunning is still true.
 */
using System.Threading;

namespace ElleVo.Common.ViewModel
{
    public abstract class RealTimeWorkerViewModelBase : RealTimeViewModelBase
    {
        private Timer timer;
        private readonly object syncRoot = new object();
        private volatile bool isRunning;

        protected RealTimeWorkerViewModelBase()
            : base()
        {
            // A timer built from just a callback starts disarmed; nothing runs until Start or
            // UpdateNow calls Change.
            timer = new Timer(UpdateData);
        }

        protected RealTimeWorkerViewModelBase(int interval)
        {
            UpdateInterval = interval;
            timer = new Timer(UpdateData);
        }

        #region Start | Stop

        public override void Stop()
        {
            try
            {
                if (timer != null)
                {
                    // Holding the lock means a callback about to re-arm either finishes first or
                    // afterwards sees isRunning false, so an in-flight update cannot undo Stop.
                    lock (syncRoot)
                    {
                        isRunning = false;
                        timer.Change(-1, -1);
                    }
                }
            }
            catch
            {
                //Do Nothing
            }
        }

        public override void Start()
        {
            Start(UpdateInterval);
        }

        public override void Start(int interval)
        {
            UpdateInterval = interval;
            isRunning = true;
            try
            {
                if (timer != null)
                {
                    // A period of -1 makes each firing one-shot; the callback re-arms it.
                    timer.Change(UpdateInterval, -1);
                }
            }
            catch
            {
                //Do Nothing
            }
        }

        public void UpdateNow()
        {
            try
            {
                if (timer != null)
                {
                    // Runs once immediately, and the callback then resumes the normal interval if started.
                    timer.Change(0, -1);
                }
            }
            catch
            {
                //Do Nothing
            }
        }

        private void UpdateData(object state)
        {
            try
            {
                // Exceptions from UpdateData are swallowed so that a failing update still reaches
                // the rescheduling step below.
                UpdateData();
            }
            catch
            {
                //Do Nothing
            }

            try
            {
                if (timer != null)
                {
                    lock (syncRoot)
                    {
                        if (isRunning)
                        {
                            timer.Change(UpdateInterval, -1);
                        }
                    }
                }
            }
            catch
            {
                //Do Nothing
            }
        }
        #endregion

        protected override void OnDispose()
        {
            // Stopping first clears isRunning, so a callback that is still running does not re-arm
            // the timer being disposed.
            Stop();
            try
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
            catch
            {
                //Do Nothing
            }

            base.OnDispose();
        }
    }

}
