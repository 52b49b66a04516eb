/*
 * Runs derived ExecuteAsync work for a host. StartAsync launches it under a token linked to the
 * start token. StopAsync cancels that token, then waits for the work or for the stop token,
 * whichever ends first.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.Common.Services;

public abstract class BackgroundService : IHostedService, IDisposable
{
  private Task executeTask;
  private CancellationTokenSource stoppingCts;

  protected abstract Task ExecuteAsync(CancellationToken stoppingToken);
  public virtual Task ExecuteTask => executeTask;

  public virtual Task StartAsync(CancellationToken cancellationToken)
  {
    stoppingCts = CancellationTokenSource.CreateLinkedTokenSource(new[] { cancellationToken });
    executeTask = ExecuteAsync(stoppingCts.Token);
    // An already finished task is returned so its result or exception reaches the caller;
    // otherwise start completes at once while the work keeps running.
    return executeTask.IsCompleted ? executeTask : Task.CompletedTask;
  }

  /// <summary>
  /// Disposes all resources used by the background service 
  /// and cancels any running background tasks. 
  /// </summary>
  public virtual void Dispose()
  {
    stoppingCts?.Cancel();
  }

  public virtual async Task StopAsync(CancellationToken cancellationToken) 
  { 
    if (executeTask == null) 
    { 
      return; 
    }

    try 
    { 
      stoppingCts.Cancel(); 
    } 
    finally 
    { 
      var tcs = new TaskCompletionSource<object>(); 
      using var registration = cancellationToken.Register(s => ((TaskCompletionSource<object>)s).SetCanceled(), tcs); 
      await Task.WhenAny(executeTask, tcs.Task).ConfigureAwait(false); 
    } 
  } 
}
