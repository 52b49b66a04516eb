using System;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Framework.Services;

namespace ElleVo.Framework
{
    /// <summary>
    /// Base class for background service tools managed by the host.
    /// Provides start/stop lifecycle.
    /// </summary>
    public abstract class DispatcherBackgroundServiceTool : DispatchPeriodicTool
    {
        //Executing Task
        private Task executeTask;
        //CancellationToken Source
        private CancellationTokenSource stoppingCts;

        //Abstract Void with cancellation token which will be define by devloper
        protected abstract Task ExecuteAsync(CancellationToken stoppingToken);
        //Executing Task with Virtual Execution, Virtual in case of further overriding
        public virtual Task ExecuteTask => executeTask;

        // StartAsync and StopAsync implementation
        /// <summary>
        /// Start the background execution
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>Completed Task no infinite loop</returns>
        //Start Async
        public virtual Task StartAsync(CancellationToken cancellationToken)
        {
            // Create CancellationTokenSource
            stoppingCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            // Store the task we're executing
            executeTask = ExecuteAsync(stoppingCts.Token);

            // If the task is completed then return it,
            // this will bubble cancellation and failure to the caller
            if (executeTask.IsCompleted)
            {
                // Returning the finished task passes a synchronous failure or cancellation in
                // ExecuteAsync straight to the caller of StartAsync.
                return executeTask;
            }

            // Otherwise it's running
            return Task.CompletedTask;
        }
        /// <summary>
        /// Stop the background execution
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public virtual async Task StopAsync(CancellationToken cancellationToken)
        {
            // Stop called without start
            if (executeTask == null)
            {
                // Nothing was started, so there is nothing to cancel or wait for.
                return;
            }

            // Cancel is in try so that the wait in finally still runs even if a token callback
            // throws during Cancel.
            try
            {
                // Signal cancellation to the executing method
                stoppingCts?.Cancel();
            }
            finally
            {
                // Wait until the task completes or the stop token triggers
                var tcs = new TaskCompletionSource<object>();
                // The registration completes tcs as cancelled when the caller's stop token fires,
                // giving WhenAny a second way out so StopAsync never waits longer than the caller
                // allows.
                using (cancellationToken.Register(s => ((TaskCompletionSource<object>)s).SetCanceled(), tcs))
                {
                    // WhenAny never throws, so a faulted or cancelled ExecuteAsync is not rethrown
                    // here; callers must inspect ExecuteTask themselves.
                    await Task.WhenAny(executeTask, tcs.Task).ConfigureAwait(false);
                }
            }
        }

        // Resource Cleanup
        /// <summary>
        /// Using Virtual in case of further overridings
        /// </summary>
        public virtual void Dispose()
        {
            // Only signals cancellation; the linked source is not disposed and the task is not
            // awaited.
            stoppingCts?.Cancel();
        }
    }
}
