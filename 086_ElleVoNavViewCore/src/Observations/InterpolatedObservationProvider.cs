using System;
using System.Collections.Generic;

namespace ElleVo.NavViewCore.Observations;

/// <summary>
/// Walks forward through time-ordered readings, keeping the pair currObs and nextObs that brackets
/// the last query; consumed readings are dequeued and cannot be queried again.
/// </summary>
public class InterpolatedObservationProvider<T> : IInterpolatedObservationProvider<T>
    where T : Observation, ILerp<T>
{
    private readonly Queue<T> data;
    private T currObs;
    private T nextObs;

    public InterpolatedObservationProvider()
    {
        this.data = new Queue<T>();
    }

    /// <summary>
    /// Throws on null or fewer than two readings; the passed queue is used directly and loses its
    /// first two items.
    /// </summary>
    public InterpolatedObservationProvider(Queue<T> data)
    {
        if (data == null || data.Count < 2)
        {
            throw new ArgumentException("Require a minimum of two items");
        }

        this.data = data;

        // Prime the list of observations with the first two for full initialization.
        currObs = data.Dequeue();
        nextObs = data.Dequeue();
    }

    public T PeekFirstItem => data.Peek();

    public TimeSpan? CurrentSystemTime { get; private set; }
    
    public void Add(T value)
    {
        // Readings not newer than the last added one are dropped, and CurrentSystemTime keeps
        // the time of the last accepted reading.
        if (CurrentSystemTime == null || value.SystemTime > CurrentSystemTime)
        {
            data.Enqueue(value);
            CurrentSystemTime = value.SystemTime;
        }

        if (currObs != null)
        {
            return;
        }

        // If we had nothing to interpolate because we got started after we requested a query
        // then the current observation will be null, and we will prime with the first two observations.
        currObs = nextObs;
        // Throws InvalidOperationException if the queue is empty, for example on the very first
        // Add after the parameterless constructor.
        nextObs = data.Dequeue();
    }

    /// <summary>
    /// Interpolate observation values for query system time.
    /// </summary>
    /// <param name="queryTime">Query time before or after available observations.</param>
    /// <returns>Invalid observation if available observation time span is not bracketing the requested time.</returns>
    public T InterpolateValue(TimeSpan queryTime)
    {
        // Setup initial interpolation, all nulls if insufficient data.
        AdvanceIndex(queryTime);

        // Null when fewer than two readings have been primed.
        if (currObs == null || nextObs == null)
        {
            return null; // Insufficient data
        }

        // Querying before available data.
        if (queryTime < currObs.SystemTime)
        {
            return null;
        }

        // Interpolation time possible.
        if (queryTime >= currObs.SystemTime && queryTime <= nextObs.SystemTime)
        {
            // queryTime lies between currObs and nextObs, so Lerp only interpolates.
            return currObs.Lerp(nextObs, queryTime);
        }

        // Query time is beyond available observation times so return invalid.
        return null;
    }

    private void AdvanceIndex(TimeSpan queryTime)
    {
        // Moves forward only while a later reading is queued; a query earlier than a previous one
        // never rewinds.
        while (data.Count > 0 && queryTime > nextObs.SystemTime)
        {
            currObs = nextObs;
            nextObs = data.Dequeue();
        }
    }

    #region Overrides

    public virtual void Cleanup()
    {
    }

    #endregion
}
