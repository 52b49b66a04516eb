using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Common;

/// <summary>
/// Median of the last values pushed, over a window of a fixed size. With an even count the two
/// middle values are combined by the average function given.
/// </summary>
public class MovingMedian<T> where T : IComparable<T>
{
    private readonly Queue<T> window;
    private readonly int size;
    private readonly Func<T, T, T> average;
    private readonly object sync = new object();

    /// <param name="size">How many of the latest values count (at least one).</param>
    /// <param name="average">Combines the two middle values of an even count.</param>
    public MovingMedian(int size, Func<T, T, T> average)
    {
        if (size < 1)
            throw new ArgumentOutOfRangeException(nameof(size));
        this.size = size;
        this.average = average ?? throw new ArgumentNullException(nameof(average));
        window = new Queue<T>(size);
    }

    public int Count
    {
        get
        {
            lock (sync)
                return window.Count;
        }
    }

    /// <summary>
    /// Adds a value; the oldest one drops out once the window is full.
    /// </summary>
    public void Push(T value)
    {
        lock (sync)
        {
            if (window.Count == size)
                window.Dequeue();
            window.Enqueue(value);
        }
    }

    /// <summary>
    /// The median of the window, or default(T) while it is empty.
    /// </summary>
    public T Median()
    {
        T[] sorted;
        lock (sync)
            sorted = window.ToArray();
        if (sorted.Length == 0)
            return default(T);

        Array.Sort(sorted);
        int middle = sorted.Length / 2;
        return sorted.Length % 2 == 1
            ? sorted[middle]
            : average(sorted[middle - 1], sorted[middle]);
    }
}
