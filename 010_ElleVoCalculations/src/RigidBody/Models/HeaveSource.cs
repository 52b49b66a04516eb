/*
 * Turns raw heave readings into corrected observations by subtracting the configured latency from
 * their timestamps; heave and sigma pass through unchanged. ProcessNewObservation checks validity
 * before and after correction and records the result in IsValid. SetBaseObservation stores a
 * reference reading, compares it with the current corrected reading, and publishes the time and
 * heave differences to two children of ComparisonDataSource. ExecuteSimulationAsync feeds one
 * zero-heave reading per second until it is cancelled.
 */
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.Calculations.RigidBody.Models;

public class HeaveSource : ObservationSource<HeaveObservation, HeaveSensorConfig>, ISimulatedObservationSource
{
    /// <summary>
    /// Both child sources are created once in the constructor and only published to by
    /// UpdateComparison.
    /// </summary>
    private readonly DataSource<TimeSpanObservation> _deltaTimeDataSource;
    private readonly DataSource<DistanceObservation> _deltaHeaveDataSource;

    public HeaveSource(RigidBodyCalculation rigidBodyCalculation, HeaveSensorConfig config) : base(
        rigidBodyCalculation, config)
    {
        _deltaTimeDataSource = ComparisonDataSource.AddChild<TimeSpanObservation>("DeltaTime", "Delta time");
        _deltaHeaveDataSource = ComparisonDataSource.AddChild<DistanceObservation>("DeltaHeave", "Delta heave");
    }

    public TimeSpan DeltaTime { get; private set; }

    public Common.Units.Length DeltaHeave { get; private set; }

    public CorrectedObservation<HeaveObservation> GetCorrectedObservation(HeaveObservation item)
    {
        // Only the time is corrected. A reading at 50.0 s with 0.3 s latency becomes 49.7 s, with
        // the same heave and sigma.
        var observation = new HeaveObservation(item.SystemTime - Config.Latency, item.Heave, item.SigmaHeave);

        return new CorrectedObservation<HeaveObservation>(item, observation, Id, Config.MaxAge);
    }

    public override CorrectedObservation<HeaveObservation> ProcessNewObservation(HeaveObservation item)
    {
        // An invalid raw reading marks the source invalid and yields null without correction.
        if (!IsObservationValid(item))
        {
            IsValid = false;
            return null;
        }

        var correctedObservation = GetCorrectedObservation(item);

        // Validity is checked again on the corrected reading; a null result counts as invalid.
        IsValid = IsObservationValid(correctedObservation?.Corrected);
        return correctedObservation;
    }

    private static bool IsObservationValid(HeaveObservation observation)
    {
        return observation is { Heave.IsValid: true };
    }

    private void UpdateComparison(HeaveObservation currentObs, HeaveObservation baseObs)
    {
        // Nothing is compared or published until both a current and a base reading exist.
        if (currentObs == null || baseObs == null)
        {
            return;
        }

        DeltaTime = currentObs.SystemTime - baseObs.SystemTime;
        DeltaHeave = currentObs.Heave - baseObs.Heave;

        // Deltas are stamped with the later of the two timestamps, whichever reading it belongs
        // to.
        var time = TimeSpan.FromTicks(Math.Max(currentObs.SystemTime.Ticks, baseObs.SystemTime.Ticks));

        _deltaTimeDataSource.Publish(new TimeSpanObservation(time, DeltaTime));
        _deltaHeaveDataSource.Publish(new DistanceObservation(time, DeltaHeave));
    }

    public override void SetBaseObservation(HeaveObservation value)
    {
        BaseObservation = value;
        // The current side is latency-corrected, while the base value is used as passed in.
        UpdateComparison(CurrentObservation?.Corrected, BaseObservation);
    }

    public async Task ExecuteSimulationAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            // Cancellation during the wait throws outside the try and ends the task as cancelled.
            await Task.Delay(TimeSpan.FromSeconds(1), stoppingToken);

            // Cancellation raised while processing ends the loop; any other exception is dropped
            // until the next tick.
            try
            {
                var heaveObservation = new HeaveObservation(TimeController.SystemNow,
                    Common.Units.Length.Zero, Common.Units.Length.Zero);
                ProcessObservation(heaveObservation);
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (Exception)
            {
            }
        }
    }
}
