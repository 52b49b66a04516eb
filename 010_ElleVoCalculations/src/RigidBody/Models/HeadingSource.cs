/*
 * Turns raw heading readings into corrected observations. The latency is subtracted from the
 * timestamp and, when a mounting rotation is set, its Z angle is removed and the sigmas are
 * combined. ProcessNewObservation checks validity before and after correction and records the
 * result in IsValid. SetBaseObservation stores a reference reading, compares it with the current
 * corrected reading, and publishes the time and heading differences to two children of
 * ComparisonDataSource. ExecuteSimulationAsync feeds one zero-heading reading per second until it
 * is cancelled.
 */
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.Calculations.RigidBody.Models;

public class HeadingSource : ObservationSource<HeadingObservation, HeadingSensorConfig>,
    ISimulatedObservationSource
{
    /// <summary>
    /// Both child sources are created once in the constructor and only published to by
    /// UpdateComparison.
    /// </summary>
    private readonly DataSource<TimeSpanObservation> _deltaTimeDataSource;
    private readonly DataSource<AngleObservation> _deltaHeadingDataSource;

    public HeadingSource(RigidBodyCalculation rigidBodyCalculation, HeadingSensorConfig config) : base(
        rigidBodyCalculation, config)
    {
        _deltaTimeDataSource = ComparisonDataSource.AddChild<TimeSpanObservation>("DeltaTime", "Delta time");
        _deltaHeadingDataSource = ComparisonDataSource.AddChild<AngleObservation>("DeltaHeading", "Delta heading");
    }

    public HeadingSensorConfig HeadingSensorConfig => Config;

    public TimeSpan DeltaTime { get; private set; }

    public Angle DeltaHeading { get; private set; }

    /// <summary>
    /// Wraps the raw item, its corrected form, this source's Id and the configured MaxAge; the
    /// correction reads the config current at call time.
    /// </summary>
    public CorrectedObservation<HeadingObservation> GetCorrectedObservation(HeadingObservation item)
    {
        return new CorrectedObservation<HeadingObservation>(item, ApplyCorrection(item, HeadingSensorConfig), Id,
            Config.MaxAge);
    }

    private static HeadingObservation ApplyCorrection(HeadingObservation observation, HeadingSensorConfig config)
    {
        // With no rotation only the latency is subtracted; the heading and sigma are kept as read.
        if (config.Rotation.IsEmpty)
        {
            return new HeadingObservation(observation.SystemTime - config.Latency,
                observation.Heading, observation.SigmaHeading);
        }

        // Sigmas combine as root-sum-of-squares in degrees: a sensor sigma of 3° and a rotation
        // sigma of 4° give sqrt(9 + 16) = 5°.
        var newSigmaHeading =
            Angle.FromDegrees(Math.Sqrt(Math.Pow(observation.SigmaHeading.DecimalDegrees, 2)
                                        + Math.Pow(config.Rotation.ZSigma.DecimalDegrees, 2)));

        // The mounting Z rotation is removed. For example, a heading of 10° with a rotation of 20°
        // gives −10°, which NormalizePositive then normalizes before it is stored.
        var newHeading = observation.Heading - config.Rotation.Z;

        return new HeadingObservation(observation.SystemTime - config.Latency,
            newHeading.NormalizePositive(), newSigmaHeading);
    }

    public override CorrectedObservation<HeadingObservation> ProcessNewObservation(HeadingObservation item)
    {
        // An invalid raw reading marks the source invalid and yields null without any correction
        // being attempted.
        if (!IsObservationValid(item))
        {
            IsValid = false;
            return null;
        }

        var correctedObservation = GetCorrectedObservation(item);

        // Validity is checked again on the corrected reading; the null-conditional makes a null
        // result count as invalid.
        IsValid = IsObservationValid(correctedObservation?.Corrected);
        return correctedObservation;
    }

    private static bool IsObservationValid(HeadingObservation observation)
    {
        return observation is { Heading.IsValid: true };
    }

    private void UpdateComparison(HeadingObservation currentObs, HeadingObservation baseObs)
    {
        // Nothing is compared or published until both a current and a base reading exist.
        if (currentObs == null || baseObs == null)
        {
            return;
        }

        DeltaTime = currentObs.SystemTime - baseObs.SystemTime;
        DeltaHeading = currentObs.Heading - baseObs.Heading;

        // Published deltas carry the later of the two times. With current at 10 s and base at 12 s
        // the stamp is 12 s and DeltaTime is −2 s.
        var time = TimeSpan.FromTicks(Math.Max(currentObs.SystemTime.Ticks, baseObs.SystemTime.Ticks));

        _deltaTimeDataSource.Publish(new TimeSpanObservation(time, DeltaTime));
        _deltaHeadingDataSource.Publish(new AngleObservation(time, DeltaHeading));
    }

    public override void SetBaseObservation(HeadingObservation value)
    {
        BaseObservation = value;
        // The current side is already latency- and rotation-corrected, while the base value is
        // compared as passed in.
        UpdateComparison(CurrentObservation?.Corrected, BaseObservation);
    }

    public async Task ExecuteSimulationAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            // The token is passed to Delay, so cancellation during the wait throws outside the try
            // and ends the task as cancelled.
            await Task.Delay(TimeSpan.FromSeconds(1), stoppingToken);

            // Cancellation raised while processing ends the loop; any other exception is dropped
            // and the loop waits for the next tick.
            try
            {
                // A synthetic reading at the current system time with zero heading and zero sigma.
                var headingObservation = new HeadingObservation(TimeController.SystemNow, Angle.Zero, Angle.Zero);
                ProcessObservation(headingObservation);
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
