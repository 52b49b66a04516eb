using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.Common.Services;

/// <summary>
/// Unbounded queue of work items; the semaphore count tracks how many items are available.
/// </summary>
public class BackgroundTaskQueue : IBackgroundTaskQueue
{
  private readonly ConcurrentQueue<Func<CancellationToken, Task>> _workItems = new ConcurrentQueue<Func<CancellationToken, Task>>();
  private readonly SemaphoreSlim _signal = new SemaphoreSlim(0);

  /// <summary>
  /// Queue a work item
  /// </summary>
  /// <param name="workItem"></param>
  public void QueueBackgroundWorkItem(Func<CancellationToken, Task> workItem)
  {
    if (workItem == null)
    {
      throw new ArgumentNullException(nameof(workItem));
    }

    _workItems.Enqueue(workItem);
    // Release after Enqueue so a woken reader always finds an item.
    _signal.Release();
  }

  /// <summary>
  /// Takes a work iten out of the queue
  /// </summary>
  /// <param name="cancellationToken"></param>
  /// <returns></returns>
  public async Task<Func<CancellationToken, Task>> DequeueAsync(CancellationToken cancellationToken)
  {
    // Waits until an item is available or the token is cancelled, which throws
    // OperationCanceledException.
    await _signal.WaitAsync(cancellationToken);
    _workItems.TryDequeue(out var workItem);

    return workItem;
  }
}
