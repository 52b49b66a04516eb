using System;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.Common.Services
{
    /// <summary>
    /// Helping with sending background tasks to the task queue.
    /// </summary>
    public interface IBackgroundTaskQueue
    {
        /// <summary>
        /// Queues a cancellable background work item.
        /// </summary>
        /// <param name="workItem">async-capable action.</param>
        void QueueBackgroundWorkItem(Func<CancellationToken, Task> workItem);
        /// <summary>
        /// Returns a task wrapper around any background work queued.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<Func<CancellationToken, Task>> DequeueAsync(
            CancellationToken cancellationToken);
    }
}
