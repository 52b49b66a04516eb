/*
 * Runs queued work items one at a time on a background thread that the constructor starts, raising
 * DoWork for each. Producers call QueueForWork from any thread, and an auto-reset event wakes the
 * thread, which drains the whole queue. An optional timer sets a second event, so Periodic
 * handlers run on the same thread between batches. Handler exceptions are reported through
 * WorkException.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace ElleVo.Common.Threading {
    public class ProcessingQueue<T> {
        protected Thread processThread;
        protected object queueLock;
        protected Queue<T> workQueue;
        protected EventWaitHandle waitProcess;
        protected EventWaitHandle periodicProcess;
        private Timer periodicTimer;
        /// <summary>
        /// Reaching this count on enqueue drops the oldest item, so the queue holds at most one
        /// less than the limit.
        /// </summary>
        protected int queueLimit = Int32.MaxValue;
        protected bool stop;
        /// <summary>
        /// -1 means no periodic timer.
        /// </summary>
        protected int periodicTimerPeriod = -1;

        public event EventHandler<ProcessingQueueEventArgs<T>> DoWork;
        public event EventHandler<ProcessingQueueExceptionEventArgs> WorkException;
        public event EventHandler<ProcessingQueueEventArgs<T>> WorkOverflow;
        public event EventHandler Periodic;

        public ProcessingQueue(string threadName, int periodicTimerPeriod) {
            // Initialize queue
            workQueue = new Queue<T>();
            queueLock = new object();

            this.periodicTimerPeriod = periodicTimerPeriod;

            // Initialize process signal (for work) 
            waitProcess = new EventWaitHandle(false, EventResetMode.AutoReset);
            periodicProcess = new EventWaitHandle(false, EventResetMode.AutoReset);

            // Initialize work thread
            processThread = new Thread(ProcessQueueWork);
            processThread.Name = threadName;
            processThread.IsBackground = true;
            processThread.Start();

            // Start Periodic timer
            StartPeriodicTimer();
        }

        public ProcessingQueue(string threadName) : this(threadName, -1) { }

        public int QueueLimit {
            get { return queueLimit; }
            set { queueLimit = value; }
        }

        public int PeriodicTimerPeriod {
            get { return periodicTimerPeriod; }
            set {
                // Setting -1 stops the timer; any other value restarts it with that value as both
                // due time and period, in milliseconds.
                periodicTimerPeriod = value;
                StopPeriodicTimer();
                StartPeriodicTimer();
            }
        }

        public string Name {
            get { return processThread.Name; }
            set { processThread.Name = value; }
        }

        public void QueueForWork(T work) {
            lock (queueLock) {
                // Add the new work
                workQueue.Enqueue(work);
                // With QueueLimit 3 and two items waiting, the third enqueue makes Count 3, so the
                // oldest item is dequeued and passed to WorkOverflow. That handler runs while
                // queueLock is held.
                if (workQueue.Count >= queueLimit) {
                    // Remove the oldest
                    T dropped = workQueue.Dequeue();
                    OnWorkOverflow(new ProcessingQueueEventArgs<T>(dropped));
                }
            }
            // Several calls before the thread wakes leave the auto-reset event set only once,
            // which is enough because one wake drains everything.
            waitProcess.Set();
        }

        public void Stop() {
            // Setting the event wakes the thread so it sees the flag. A wake on the work event
            // still drains any queued items before the loop exits.
            stop = true;
            StopPeriodicTimer();
            waitProcess.Set();
        }

        public virtual void StartPeriodicTimer() {
            if (PeriodicTimerPeriod != -1) {
                periodicTimer = new Timer(OnPeriodicTick);
                periodicTimer.Change(PeriodicTimerPeriod, PeriodicTimerPeriod);
            }
        }

        public virtual void StopPeriodicTimer() {
            if (periodicTimer != null) {
                periodicTimer.Dispose();
                periodicTimer = null;
            }
        }

        private void OnPeriodicTick(object state) {
            periodicProcess.Set();
        }

        protected void ProcessQueueWork() {
            while (!stop) {
                // WaitAny returns the lowest signalled index and resets only that event. When both
                // are set, work runs first and the periodic signal is handled on the next pass.
                int n = WaitHandle.WaitAny(new WaitHandle[] {waitProcess, periodicProcess});
                if (n == 0) {
                    // Work 
                    bool workWaiting;
                    do {
                        T work = default(T);
                        workWaiting = false;
                        // Only the dequeue is locked; the handler runs outside the lock so
                        // producers are not blocked while work runs.
                        lock (queueLock) {
                            if (workQueue.Count > 0) {
                                work = workQueue.Dequeue();
                                workWaiting = true;
                            }
                        }
                        if (workWaiting) {
                            try {
                                OnDoWork(new ProcessingQueueEventArgs<T>(work));
                            } catch (Exception ex) {
                                // An exception thrown by a WorkException handler is not caught
                                // here.
                                OnWorkException(new ProcessingQueueExceptionEventArgs(ex));
                            }
                        }
                    } while (workWaiting);
                } else {
                    // Periodic
                    try {
                        OnPeriodic();
                    } catch (Exception ex) {
                        OnWorkException(new ProcessingQueueExceptionEventArgs(ex));
                    }
                }
            }
        }

        protected virtual void OnDoWork(ProcessingQueueEventArgs<T> e) {
            // Copying the delegate first keeps a concurrent unsubscribe from making it null
            // between the check and the call.
            var handler = DoWork;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnWorkException(ProcessingQueueExceptionEventArgs e) {
            var handler = WorkException;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnWorkOverflow(ProcessingQueueEventArgs<T> e) {
            var handler = WorkOverflow;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnPeriodic() {
            EventHandler handler = Periodic;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
