/*
 * Extension methods that wait on a handle while honouring a cancellation token, by waiting on the
 * handle and the token's own wait handle together. The TimeSpan and untimed overloads feed the
 * millisecond version.
 */
using System;
using System.Threading;

namespace ElleVo.NetworkService.PubSub
{
    public static class Awaitable
    {
        public static bool WaitOne(this WaitHandle handle, int millisecondsTimeout, CancellationToken cancellationToken)
        {
            // If both are signalled at once, WaitAny reports the lowest index, so a set handle
            // wins over cancellation.
            var waitResult = WaitHandle.WaitAny(new [] { handle, cancellationToken.WaitHandle }, millisecondsTimeout);
            switch (waitResult)
            {
                case WaitHandle.WaitTimeout:
                    return false;
                case 0:
                    return true;
                // Index 1 means the token fired, so this throws OperationCanceledException.
                default:
                    cancellationToken.ThrowIfCancellationRequested();
                    return false;
            }
        }

        public static bool WaitOne(this WaitHandle handle, TimeSpan timeout, CancellationToken cancellationToken)
        {
            return WaitOne(handle, (int)timeout.TotalMilliseconds, cancellationToken);
        }

        public static bool WaitOne(this WaitHandle handle, CancellationToken cancellationToken)
        {
            return WaitOne(handle, Timeout.Infinite, cancellationToken);
        }
    }
}
