/*
 * Turns WebSocket4Net's event-based Open into an awaitable operation with retries. Handlers
 * attached for the call complete a TaskCompletionSource on Opened and collect errors on Error. On
 * Closed, they either call Open again or, once retryCount closes have occurred, fail with a
 * WebSocketException wrapping the collected errors. Cancellation cancels the task, and the finally
 * block detaches all three handlers whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WebSocket4Net;

namespace ElleVo.IODevice.IO
{
    public static class WebSocketExtensions
    {
        public static async Task OpenAsync(this WebSocket webSocket, int retryCount = 5, CancellationToken cancelToken = default(CancellationToken))
        {
            int failCount = 0;
            List<Exception> exceptions = new List<Exception>(retryCount);
            var openCompletionSource = new TaskCompletionSource<bool>();

            //  Cancel connect procedure when requested
            cancelToken.Register(() =>
            {
                openCompletionSource.TrySetCanceled();
            });

            // Open connect succeeded event handler to mark previous process as done
            EventHandler openHandler = (s, e) =>
            {
                openCompletionSource.TrySetResult(true);
            };

            EventHandler<SuperSocket.ClientEngine.ErrorEventArgs> errorHandler = (s, e) =>
            {
                // Errors are kept once per distinct message, so repeated identical failures appear
                // a single time.
                if (exceptions.All(ex => ex.Message != e.Exception.Message))
                {
                    exceptions.Add(e.Exception);
                }
            };

            // Open close event handler to decide whether to try to connect or to report error
            EventHandler closeHandler = (s, e) =>
            {
                if (cancelToken.IsCancellationRequested)
                {
                    openCompletionSource.TrySetCanceled();
                    return;
                }
                // With the default of 5, closes one through four reopen the socket, and the fifth
                // fails the task.
                if (++failCount < retryCount)
                {
                    // try to connect again
                    webSocket.Open();
                }
                else
                {
                    // A single error is wrapped directly; zero or several go into an
                    // AggregateException, which is empty when none were recorded.
                    Exception ex = exceptions.Count == 1 ? exceptions.Single() : new AggregateException(exceptions);
                    var wex = new System.Net.WebSockets.WebSocketException("Unable to connect", ex);
                    openCompletionSource.TrySetException(wex);
                }
            };

            try
            {
                webSocket.Opened += openHandler;
                webSocket.Error += errorHandler;
                webSocket.Closed += closeHandler;

                webSocket.Open();

                await openCompletionSource.Task.ConfigureAwait(false);
            }
            finally
            {
                webSocket.Opened -= openHandler;
                webSocket.Error -= errorHandler;
                webSocket.Closed -= closeHandler;
            }
        }
    }
}
