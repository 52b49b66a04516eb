using System;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.Common;

/// <summary>
/// A manual reset event that may still be set or waited on after it is disposed, as happens when
/// a late message handler signals a waiter that has already given up: after disposal Set and Reset
/// do nothing and waits return false.
/// </summary>
public sealed class SafeManualResetEvent : IDisposable
{
    private readonly ManualResetEvent manualResetEvent;
    private readonly object sync = new object();
    private bool isDisposed;

    public SafeManualResetEvent(bool initialState)
    {
        manualResetEvent = new ManualResetEvent(initialState);
    }

    public bool IsDisposed
    {
        get
        {
            lock (sync)
                return isDisposed;
        }
    }

    public bool Set()
    {
        lock (sync)
            return !isDisposed && manualResetEvent.Set();
    }

    public bool Reset()
    {
        lock (sync)
            return !isDisposed && manualResetEvent.Reset();
    }

    /// <summary>
    /// True when the event is set within the timeout.
    /// </summary>
    public bool WaitOne(TimeSpan timeout)
    {
        lock (sync)
        {
            if (isDisposed)
                return false;
        }
        try
        {
            return manualResetEvent.WaitOne(timeout);
        }
        catch (ObjectDisposedException)
        {
            return false;
        }
    }

    /// <summary>
    /// Waits without blocking a thread: true when the event is set within the timeout, false when
    /// the time runs out; cancelled with the token.
    /// </summary>
    public async Task<bool> WaitOneAsync(TimeSpan timeout, CancellationToken cancellationToken)
    {
        lock (sync)
        {
            if (isDisposed)
                return false;
        }
        try
        {
            return await manualResetEvent.WaitOneAsync((int)timeout.TotalMilliseconds, cancellationToken).ConfigureAwait(false);
        }
        catch (ObjectDisposedException)
        {
            return false;
        }
    }

    public void Dispose()
    {
        lock (sync)
        {
            if (isDisposed)
                return;
            isDisposed = true;
            manualResetEvent.Dispose();
        }
    }
}
