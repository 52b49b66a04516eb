/*
 * Counts events across threads and reports them per interval. PrintThroughputAsync samples and
 * resets the count after each interval, so each logged number is the count since the previous
 * sample.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace ElleVo.Calculations.RigidBody.Models;

public class ThroughputCounter
{
    private int _observationCount;

    public void Increment()
    {
        Interlocked.Increment(ref _observationCount);
    }

    /// <summary>
    /// Exchange reads and zeroes the count in one atomic step, so no increment is lost between the
    /// read and the reset.
    /// </summary>
    public int SampleAndReset() 
        => Interlocked.Exchange(ref _observationCount, 0);

    public static async Task PrintThroughputAsync(
        ThroughputCounter counter, 
        string displayName,
        TimeSpan interval, 
        ILogger logger,
        CancellationToken cancelToken)
    {
        while (!cancelToken.IsCancellationRequested)
        {
            // Task.Delay throws OperationCanceledException when the token is canceled, so the loop
            // usually ends with that exception rather than through the while check.
            await Task.Delay(interval, cancelToken);
            var sampledCount = counter.SampleAndReset();
            logger.LogDebug("{DisplayName} {Observations}", displayName, sampledCount);
        }
    }
}
