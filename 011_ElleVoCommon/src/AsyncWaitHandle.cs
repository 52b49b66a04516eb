using System;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.Common
{
    /// <summary>
    /// Waits on a wait handle without blocking a thread: the wait is registered with the thread
    /// pool and completes a task.
    /// </summary>
    public static class AsyncWaitHandle
    {
        /// <summary>
        /// Completes with true when the handle is signaled and false when the timeout (in
        /// milliseconds, -1 for none) runs out first; the task is cancelled when the token is.
        /// </summary>
        public static async Task<bool> WaitOneAsync(this WaitHandle handle, int millisecondsTimeout, CancellationToken cancellationToken)
        {
            if (handle == null) throw new ArgumentNullException(nameof(handle));

            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            RegisteredWaitHandle registered = null;
            CancellationTokenRegistration cancellation = default;
            try
            {
                registered = ThreadPool.RegisterWaitForSingleObject(
                    handle,
                    (state, timedOut) => ((TaskCompletionSource<bool>)state).TrySetResult(!timedOut),
                    tcs,
                    millisecondsTimeout,
                    true);
                cancellation = cancellationToken.Register(state => ((TaskCompletionSource<bool>)state).TrySetCanceled(cancellationToken), tcs);

                return await tcs.Task.ConfigureAwait(false);
            }
            finally
            {
                registered?.Unregister(null);
                cancellation.Dispose();
            }
        }
    }
}
