using System;

namespace ElleVo.Common.Threading {
    /// <summary>
    /// Carries the work item that a ProcessingQueue processes or drops.
    /// </summary>
    public class ProcessingQueueEventArgs<T> : EventArgs {
        public ProcessingQueueEventArgs(T work) {
            Work = work;
        }

        public T Work { get; }
    }
}
