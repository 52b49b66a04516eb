/*
 * Feeds one-pulse-per-second observations into the shared UtcTimeSync as time samples. Setting
 * OnePpsDataSource attaches OnOnePpsObservation through ObservationObserver.Update. Each
 * observation then becomes a sample that pairs its system time with the pulse's UTC time, after
 * Truncate is applied with one second's tick count. OnLoaded, Unload and Dispose act on the
 * observer only when one exists.
 */
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.TimeSync.Models;

class UtcTimeSyncOnePps : UtcTimeSyncStrategy
{
    ObservationObserver<OnePpsObservation> onePpsObserver;

    public UtcTimeSyncOnePps(UtcTimeSync utcTimeSync)
        : base(utcTimeSync)
    {
        UtcSyncMethod = UtcSyncMethod.OnePps;
    }

    internal DataSource<OnePpsObservation> OnePpsDataSource
    {
        // With no observer set, this returns null despite the null-forgiving operator.
        get => onePpsObserver?.DataSource!;
        set => ObservationObserver.Update(ref onePpsObserver, value, OnOnePpsObservation);
    }

    void OnOnePpsObservation(object sender, OnePpsObservation onePpsObservation)
    {
        UtcTimeSync.AddSample(new UtcTimeSample
        {
            SystemTime = onePpsObservation.SystemTime,
            UtcTime = onePpsObservation.PpsUtcTime.Truncate(TimeSpan.TicksPerSecond),
        });
    }

    public override void OnLoaded()
    {
        onePpsObserver?.Load();
    }

    public override void Unload()
    {
        onePpsObserver?.Unload();
    }

    public override void Dispose()
    {
        // A second call returns at once because the field has been cleared.
        if (onePpsObserver == null) return;
        onePpsObserver.Dispose();
        onePpsObserver = null;
    }
}
