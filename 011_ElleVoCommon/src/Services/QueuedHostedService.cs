/*
 * Drains an IBackgroundTaskQueue on a hosted background loop, running each dequeued work item in
 * turn with the service's stopping token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.Common.Services;

public class QueuedHostedService : BackgroundService
{
  public QueuedHostedService(IBackgroundTaskQueue taskQueue)
  {
    TaskQueue = taskQueue;
  }

  public IBackgroundTaskQueue TaskQueue { get;  }

  protected override async Task ExecuteAsync(CancellationToken cancellationToken)
  {
    System.Diagnostics.Trace.WriteLine("Queued Hosted Service is starting.");

    while (!cancellationToken.IsCancellationRequested)
    {
      var workItem = await TaskQueue.DequeueAsync(cancellationToken);

      // Only work item failures are traced and swallowed, so the loop continues after them; an
      // exception from DequeueAsync, such as cancellation, ends the loop.
      try
      {
        await workItem(cancellationToken);
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(ex.Message, $"Error occurred executing workItem.");
      }
    }

    System.Diagnostics.Trace.WriteLine("Queued Hosted Service is stopping.");
  }

}
