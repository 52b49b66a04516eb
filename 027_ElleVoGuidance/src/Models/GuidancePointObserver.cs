/*
 * Follows one guidance point, found by id through Caliburn.Micro's IoC, and records each valid
 * location it reports in a time-stamped buffer. GetPosition answers for a requested system time
 * with a stored sample, an interpolation between the two samples around it, or the point's live
 * location when nothing is buffered. Setting GuidancePointId wires the subscription, and Cleanup
 * clears the id so it is dropped.
 */
using System;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Guidance.Models;

public class GuidancePointObserver
{
    private TimedStampedBuffer<GuidancePosition> guidancePositions;
    private readonly TimeSpan guidanceBufferInterval;
    private readonly IGuidanceObjectService guidanceObjectService;
    private IGuidancePoint guidancePoint;

    public GuidancePointObserver(TimeSpan bufferInterval)
    {
        // The buffer interval is clamped to 100 ms to 10 s, so 50 ms becomes 100 ms and 30 s
        // becomes 10 s.
        var bufferIntervalClamped = MathHelpers.Clamp(bufferInterval, TimeSpan.FromMilliseconds(100), TimeSpan.FromSeconds(10));
        guidanceObjectService = IoC.Get<IGuidanceObjectService>();
        guidanceBufferInterval = bufferIntervalClamped;
        guidancePositions = new TimedStampedBuffer<GuidancePosition>(bufferIntervalClamped);
    }

    public Guid GuidancePointId
    {
        get => guidancePoint?.Id ?? Guid.Empty;
        set
        {
            // The old subscription is always removed, but the buffer is replaced only when the id
            // changes, so reassigning the same id keeps its samples. If the lookup returns null,
            // guidancePoint stays null and the getter reports Guid.Empty.
            if (guidancePoint != null)
            {
                guidancePoint.Updated -= OnGuidancePointUpdated;
            }

            if (value != GuidancePointId)
            {
                guidancePositions = new TimedStampedBuffer<GuidancePosition>(guidanceBufferInterval);
            }

            if (value == Guid.Empty)
            {
                guidancePoint = null;
            }
            else
            {
                guidancePoint = guidanceObjectService.FindGuidanceObject<IGuidancePoint>(value);
                if (guidancePoint != null)
                {
                    guidancePoint.Updated += OnGuidancePointUpdated;
                }
            }
        }
    }

    public void Cleanup()
    {
        GuidancePointId = Guid.Empty;
    }

    private void OnGuidancePointUpdated(object sender, EventArgs e)
    {
        if (sender is not IGuidancePoint point)
        {
            return;
        }

        var guidancePosition = new GuidancePosition
        {
            SystemTime = TimeController.SystemNow,
            Geographic2D = point.Geographic2D,
            Elevation = point.Elevation
        };

        // Samples are stamped with the current system time rather than a time from the point, and
        // invalid locations are dropped.
        if (!guidancePosition.Geographic2D.IsValid)
        {
            return;
        }

        guidancePositions.Add(guidancePosition);
    }

    public GuidancePosition GetPosition(TimeSpan systemTime, TimeSpan? maxAge = null)
    {
        if (guidancePoint == null)
        {
            return null;
        }

        if (guidancePositions.IsEmpty)
        {
            // With no samples yet, the live location is returned stamped now, or null if it is
            // invalid.
            var location = guidancePoint.Geographic2D;
            if (location.IsValid == true)
            {
                return new GuidancePosition {SystemTime = TimeController.SystemNow, Geographic2D = location, Elevation = guidancePoint.Elevation};
            }

            return null;
        }

        var maxAgeValue = maxAge ?? TimeSpan.MaxValue;
        Interpolate(guidancePositions.ToArray(), systemTime, maxAgeValue, out var value1, out var value2);

        if (value1 != null)
        {
            if (value2 != null)
            {
                return value1.Lerp(value2, systemTime);
            }
            return value1;
        }

        return null;
    }

    private static void Interpolate<T>(T[] data, TimeSpan systemTime, TimeSpan maxAge, out T value1, out T value2) where T : ISystemTime
    {
        // Assumes samples ascend by SystemTime. Samples at 1.0 s and 1.2 s queried at 1.1 s give
        // ~1, so index 1 picks them as value1 and value2.
        int index = data.BinarySearch(systemTime, (ts, co) => TimeSpan.Compare(ts, co.SystemTime));

        if (index >= 0)
        {
            value1 = data[index];
            value2 = default;
            return;
        }

        index = ~index;

        // Before the first sample, the first one is returned with no age check.
        if (index == 0)
        {
            value1 = data[index];
            value2 = default;
            return;

        }

        if (index == data.Length)
        {
            var lastMeasurement = data[data.Length - 1];
            // Past the last sample, it is used only while its Age is within maxAge; otherwise both
            // outputs are default.
            if (lastMeasurement.Age <= maxAge)
            {
                value1 = lastMeasurement;
                value2 = default;
            }
            else
            {
                value1 = default;
                value2 = default;
            }

            return;
        }

        value1 = data[index - 1];
        value2 = data[index];
    }
}
