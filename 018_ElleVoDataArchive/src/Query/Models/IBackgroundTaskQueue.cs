/*
 * Queues cancellable async work items and hands them back through an awaitable, cancellable
 * dequeue.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.DataArchive.Query.Models
{
  public interface IBackgroundTaskQueue
  {
    void QueueBackgroundWorkItem(Func<CancellationToken, Task> workItem);
    Task<Func<CancellationToken, Task>> DequeueAsync(CancellationToken cancellationToken);
  }
}
