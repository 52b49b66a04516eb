using System;
using System.Threading;

using ElleVo.Common.Events;

namespace ElleVo.Common.Helpers;

/// <summary>
/// Watchdog for a data source: the source pets the dog on every update, and when no update
/// arrives within one expected update interval the data counts as stale. StartTimer takes the
/// expected update frequency in Hz, so a frequency of 2 allows 0.5 s between updates.
/// </summary>
public class StaleMonitor : IDisposable
{
    private readonly object sync = new object();
    private Timer timer;
    private TimeSpan interval = Timeout.InfiniteTimeSpan;
    private bool isStale;
    private bool disposed;

    /// <summary>
    /// Raised when IsStale changes; the value is the new IsStale.
    /// </summary>
    public event EventHandler<EventArgs<bool>> StaleStateChanged;

    public bool IsStale
    {
        get
        {
            lock (sync)
            {
                return isStale;
            }
        }
    }

    /// <summary>
    /// (Re)starts the watch with the expected update frequency in Hz. A frequency of zero or
    /// less turns the watch off and the data is then never stale.
    /// </summary>
    public void StartTimer(double expectedUpdateFrequency)
    {
        lock (sync)
        {
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(StaleMonitor));
            }

            interval = expectedUpdateFrequency > 0 && !double.IsInfinity(expectedUpdateFrequency)
                ? TimeSpan.FromSeconds(1.0 / expectedUpdateFrequency)
                : Timeout.InfiniteTimeSpan;

            if (timer == null)
            {
                timer = new Timer(OnTimeout, null, interval, Timeout.InfiniteTimeSpan);
            }
            else
            {
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }
        }

        if (interval == Timeout.InfiniteTimeSpan)
        {
            SetStale(false);
        }
    }

    /// <summary>
    /// Reports an update: the data is fresh and the watch starts a new interval.
    /// </summary>
    public void PetTheDog()
    {
        lock (sync)
        {
            if (disposed)
            {
                return;
            }

            timer?.Change(interval, Timeout.InfiniteTimeSpan);
        }

        SetStale(false);
    }

    private void OnTimeout(object state)
    {
        lock (sync)
        {
            if (disposed)
            {
                return;
            }
        }

        SetStale(true);
    }

    private void SetStale(bool value)
    {
        lock (sync)
        {
            if (isStale == value)
            {
                return;
            }

            isStale = value;
        }

        StaleStateChanged?.Invoke(this, new EventArgs<bool>(value));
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
            timer?.Dispose();
            timer = null;
        }
    }
}
