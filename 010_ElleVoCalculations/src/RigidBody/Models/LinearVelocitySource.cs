/*
 * Corrects linear velocity readings and always labels the result as sensor frame. The timestamp is
 * shifted back by the latency, and attitude and angular velocity are looked up at that corrected
 * time. Vessel-frame readings are rotated by heading, pitch and roll, and body-frame readings are
 * rotated by those angles offset by the mounting rotation. When a lever arm is configured, the
 * velocity solved from angular velocity is subtracted. A failed lookup makes the corrected value
 * null, and ProcessNewObservation then sets IsValid to false. SetBaseObservation compares the
 * current corrected reading with a base reading per axis and publishes the differences.
 */
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;

namespace ElleVo.Calculations.RigidBody.Models;

public class LinearVelocitySource : ObservationSource<LinearVelocityObservation, LinearVelocitySensorConfig>
{
    /// <summary>
    /// Both child sources are created in the constructor and only published to by UpdateComparison.
    /// </summary>
    private readonly DataSource<TimeSpanObservation> _deltaTimeDataSource;
    private readonly DataSource<LinearVelocityObservation> _deltaDataSource;

    public LinearVelocitySource(RigidBodyCalculation rigidBodyCalculation, LinearVelocitySensorConfig config) :
        base(rigidBodyCalculation, config)
    {
        _deltaTimeDataSource = ComparisonDataSource.AddChild<TimeSpanObservation>("DeltaTime", "Delta time");
        _deltaDataSource = ComparisonDataSource.AddChild<LinearVelocityObservation>("Delta", "Delta");
    }

    public TimeSpan DeltaTime { get; private set; }

    public Speed DeltaXSpeed { get; private set; }

    public Speed DeltaYSpeed { get; private set; }

    public Speed DeltaZSpeed { get; private set; }

    public CorrectedObservation<LinearVelocityObservation> GetCorrectedObservation(LinearVelocityObservation item)
    {
        // ApplyCorrection can return null when a lookup fails; the wrapper is still built, with a
        // null corrected value.
        return new CorrectedObservation<LinearVelocityObservation>(item, ApplyCorrection(item, Config), Id, Config.MaxAge);
    }

    private LinearVelocity3D SolveLinearVelocityFromAngularVelocity(TimeSpan systemTime)
    {
        // Angular velocity is read at the latency-corrected time. If there is none, the result is
        // null and the whole correction fails.
        var angularVelocity = RigidBodyCalculation.AngularVelocityCalculation.GetObservation(systemTime);

        if (angularVelocity == null)
        {
            return null;
        }

        // A zero linear velocity is passed with the lever-arm offset and the right-hand angular
        // velocity, so the solver's output depends on the rotation and offset alone.
        return Common.RigidBody.SolveGeneralMotionLinearVelocity(LinearVelocity3D.Zero, Config.LeverArm.Offset,
            angularVelocity.AngularVelocity3DRHS);
    }

    private LinearVelocityObservation ApplyCorrection(LinearVelocityObservation observation,
        LinearVelocitySensorConfig config)
    {
        // Every lookup and the output use this corrected time. A reading at 100.0 s with 0.2 s
        // latency looks up attitude at 99.8 s.
        var systemTime = observation.SystemTime - config.Latency;

        LinearVelocity3D velocity;
        // A frame value outside the three cases throws ArgumentOutOfRangeException, which is not
        // caught by ProcessNewObservation.
        switch (observation.ReferenceFrame)
        {
            case ReferenceFrame.Sensor:
                // A sensor-frame reading with no lever arm needs no change beyond the
                // latency-corrected timestamp.
                if (Config.LeverArm.IsZero)
                {
                    return new LinearVelocityObservation(systemTime, ReferenceFrame.Sensor,
                        observation.XVelocity, observation.YVelocity, observation.ZVelocity,
                        observation.XVelocitySigma, observation.YVelocitySigma, observation.ZVelocitySigma);
                }

                // With a lever arm set, the sensor-frame velocity is kept unrotated and goes on to
                // the lever-arm step.
                velocity = observation.LinearVelocity3D;
                break;
            case ReferenceFrame.Vessel:
            {
                // Both attitude observations must exist at the corrected time; if either is
                // missing, the reading yields null.
                var pitchRoll = RigidBodyCalculation.PitchRollCalculation.GetObservation(systemTime);
                if (pitchRoll == null)
                {
                    return null;
                }

                var heading = RigidBodyCalculation.HeadingCalculation.GetObservation(systemTime);
                if (heading == null)
                {
                    return null;
                }

                velocity = observation.LinearVelocity3D.Rotate3D(heading.Heading, pitchRoll.Pitch, pitchRoll.Roll);
                break;
            }
            case ReferenceFrame.Body:
            {
                var pitchRoll = RigidBodyCalculation.PitchRollCalculation.GetObservation(systemTime);
                if (pitchRoll == null)
                {
                    return null;
                }

                var heading = RigidBodyCalculation.HeadingCalculation.GetObservation(systemTime);
                if (heading == null)
                {
                    return null;
                }

                // Body-frame readings apply the mounting offsets: heading minus Z, pitch plus X,
                // roll plus Y. For example, a heading of 90° with Rotation.Z of 5° rotates by 85°.
                velocity = observation.LinearVelocity3D.Rotate3D(heading.Heading - config.Rotation.Z,
                    pitchRoll.Pitch + config.Rotation.X, pitchRoll.Roll + config.Rotation.Y);
                break;
            }
            default:
                throw new ArgumentOutOfRangeException();
        }

        // Without a lever arm the rotated velocity is returned. The input sigmas are copied
        // unchanged even though the vector was rotated.
        if (Config.LeverArm.IsZero)
        {
            return new LinearVelocityObservation(systemTime, ReferenceFrame.Sensor,
                velocity.X, velocity.Y, velocity.Z, observation.XVelocitySigma, observation.YVelocitySigma,
                observation.ZVelocitySigma);
        }

        var linearVelocityFromAngularVelocity = SolveLinearVelocityFromAngularVelocity(systemTime);

        if (linearVelocityFromAngularVelocity == null)
        {
            return null;
        }

        // The velocity solved from angular velocity at the lever-arm offset is subtracted
        // component-wise from the (possibly rotated) reading.
        velocity -= linearVelocityFromAngularVelocity;

        // The output is labelled sensor frame whatever frame the input carried.
        return new LinearVelocityObservation(systemTime, ReferenceFrame.Sensor,
            velocity.X, velocity.Y, velocity.Z, observation.XVelocitySigma, observation.YVelocitySigma,
            observation.ZVelocitySigma);
    }

    public override CorrectedObservation<LinearVelocityObservation> ProcessNewObservation(LinearVelocityObservation item)
    {
        if (!IsObservationValid(item))
        {
            IsValid = false;
            return null;
        }

        var correctedObservation = GetCorrectedObservation(item);

        IsValid = IsObservationValid(correctedObservation?.Corrected);
        return correctedObservation;
    }

    private static bool IsObservationValid(LinearVelocityObservation observation)
    {
        // Only X and Y are checked, so a reading with an invalid Z still passes.
        return observation is { XVelocity.IsValid: true, YVelocity.IsValid: true };
    }

    private void UpdateComparison(LinearVelocityObservation currentObs, LinearVelocityObservation baseObs)
    {
        // Nothing is compared or published until both a current and a base reading exist.
        if (currentObs == null || baseObs == null)
        {
            return;
        }

        DeltaTime = currentObs.SystemTime - baseObs.SystemTime;
        DeltaXSpeed = currentObs.XVelocity - baseObs.XVelocity;
        DeltaYSpeed = currentObs.YVelocity - baseObs.YVelocity;
        DeltaZSpeed = currentObs.ZVelocity - baseObs.ZVelocity;

        // Deltas are stamped with the later of the two timestamps.
        var time = TimeSpan.FromTicks(Math.Max(currentObs.SystemTime.Ticks, baseObs.SystemTime.Ticks));

        _deltaTimeDataSource.Publish(new TimeSpanObservation(time, DeltaTime));
        // The per-axis differences are published as one sensor-frame velocity without sigmas.
        _deltaDataSource.Publish(new LinearVelocityObservation(time,
            ReferenceFrame.Sensor, DeltaXSpeed, DeltaYSpeed, DeltaZSpeed));
    }

    public override void SetBaseObservation(LinearVelocityObservation value)
    {
        BaseObservation = value;
        // The current side has already been through latency, rotation and lever-arm correction,
        // while the base value is used as passed in.
        UpdateComparison(CurrentObservation?.Corrected, BaseObservation);
    }
}
