using System;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.Common
{
    /// <summary>
    /// An auto-reset event that can be awaited: Set releases one waiter and resets, and sets that
    /// arrive while nobody waits leave the event signaled once.
    /// </summary>
    public sealed class AsyncAutoResetEvent : IDisposable
    {
        private readonly AutoResetEvent handle;

        public AsyncAutoResetEvent(bool initialState)
        {
            handle = new AutoResetEvent(initialState);
        }

        public bool Set() => handle.Set();

        public bool Reset() => handle.Reset();

        /// <summary>
        /// Completes when the event is signaled (and resets it); cancelled when the token is.
        /// </summary>
        public Task<bool> WaitOneAsync(CancellationToken cancellationToken) =>
            handle.WaitOneAsync(Timeout.Infinite, cancellationToken);

        public void Dispose() => handle.Dispose();
    }
}
