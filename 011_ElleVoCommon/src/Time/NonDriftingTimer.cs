using System;
using System.Diagnostics;
using System.Threading;

namespace ElleVo.Common.Time;

/// <summary>
/// A periodic timer whose ticks keep to a fixed schedule: each tick is planned from the time the
/// previous tick was due, not from when its callback ran, so the period does not drift as
/// callbacks take time. Setting Interval (re)starts the schedule from now; Constants.Never (or any
/// interval not above zero) stops it. Ticks that fall due while the previous callback still runs
/// are skipped rather than queued.
/// </summary>
public sealed class NonDriftingTimer : IDisposable
{
    private readonly object sync = new object();
    private readonly Stopwatch clock = Stopwatch.StartNew();
    private readonly Timer timer;
    private TimeSpan interval = Constants.Never;
    private TimeSpan nextDue;
    private int inCallback;
    private bool disposed;

    public NonDriftingTimer()
    {
        timer = new Timer(OnTimer, null, Timeout.Infinite, Timeout.Infinite);
    }

    /// <summary>
    /// Called on a thread-pool thread at each tick; read at tick time, so it may be set after
    /// Interval.
    /// </summary>
    public TimerCallback Callback { get; set; }

    /// <summary>
    /// The state handed to Callback.
    /// </summary>
    public object State { get; set; }

    public TimeSpan Interval
    {
        get
        {
            lock (sync)
            {
                return interval;
            }
        }
        set
        {
            lock (sync)
            {
                interval = value;
                if (disposed)
                {
                    return;
                }

                if (value <= TimeSpan.Zero)
                {
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                    return;
                }

                nextDue = clock.Elapsed + value;
                timer.Change(value, Timeout.InfiniteTimeSpan);
            }
        }
    }

    private void OnTimer(object state)
    {
        lock (sync)
        {
            if (disposed || interval <= TimeSpan.Zero)
            {
                return;
            }

            // The next tick is planned from the due time of this one. When ticks were missed (a
            // busy machine), the schedule jumps to the next due time still ahead of now.
            TimeSpan now = clock.Elapsed;
            nextDue += interval;
            if (nextDue <= now)
            {
                long missed = (now - nextDue).Ticks / interval.Ticks + 1;
                nextDue += TimeSpan.FromTicks(missed * interval.Ticks);
            }

            timer.Change(nextDue - now, Timeout.InfiniteTimeSpan);
        }

        if (Interlocked.Exchange(ref inCallback, 1) != 0)
        {
            return;
        }

        try
        {
            Callback?.Invoke(State);
        }
        finally
        {
            Interlocked.Exchange(ref inCallback, 0);
        }
    }

    public void Dispose()
    {
        lock (sync)
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
            timer.Dispose();
        }
    }
}
