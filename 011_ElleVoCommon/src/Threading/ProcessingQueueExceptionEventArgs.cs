using System;

namespace ElleVo.Common.Threading {
    /// <summary>
    /// Carries an exception thrown while a ProcessingQueue did its work.
    /// </summary>
    public class ProcessingQueueExceptionEventArgs : EventArgs {
        public ProcessingQueueExceptionEventArgs(Exception exception) {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
