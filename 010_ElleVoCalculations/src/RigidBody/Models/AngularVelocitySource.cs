/*
 * Checks and wraps incoming angular velocity observations from one sensor, and compares the
 * current corrected reading against a base reading. ProcessNewObservation validates the raw
 * reading, wraps it via GetCorrectedObservation and sets IsValid from the corrected result.
 * SetBaseObservation stores the base and, when both readings exist, recomputes the time and pitch,
 * roll and heading rate differences. It then publishes them on two child data sources of the
 * comparison source.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.Models
{
    public class AngularVelocitySource : ObservationSource<AngularVelocityObservation, AngularVelocitySensorConfig>
    {
        /// <summary>
        /// Child data sources created once in the constructor and fed only from UpdateComparison.
        /// </summary>
        private readonly DataSource<TimeSpanObservation> _deltaTimeDataSource;
        private readonly DataSource<AngularVelocityObservation> _deltaVelocityDataSource;

        public AngularVelocitySource(RigidBodyCalculation rigidBodyCalculation, AngularVelocitySensorConfig config) : base(rigidBodyCalculation, config)
        {
            _deltaTimeDataSource = ComparisonDataSource.AddChild<TimeSpanObservation>("DeltaTime", "Delta time");
            _deltaVelocityDataSource = ComparisonDataSource.AddChild<AngularVelocityObservation>("Delta", "Delta");
        }

        public TimeSpan DeltaTime { get; private set; }
        public AngularVelocity DeltaPitchVelocity { get; private set; }
        public AngularVelocity DeltaRollVelocity { get; private set; }
        public AngularVelocity DeltaHeadingVelocity { get; private set; }

        public CorrectedObservation<AngularVelocityObservation> GetCorrectedObservation(AngularVelocityObservation item)
        {
            // The observation carries this source's Id and the configured MaxAge along with both
            // the raw and corrected readings.
            return new CorrectedObservation<AngularVelocityObservation>(item, ApplyCorrection(item, Config), Id, Config.MaxAge);
        }

        private AngularVelocityObservation ApplyCorrection(AngularVelocityObservation observation, AngularVelocitySensorConfig config)
        {
            return observation;
        }

        public override CorrectedObservation<AngularVelocityObservation> ProcessNewObservation(AngularVelocityObservation item)
        {
            // A reading counts only when it is non-null and all three rate components are valid,
            // so one invalid axis rejects the whole reading.
            if (IsObservationValid(item))
            {
                CorrectedObservation<AngularVelocityObservation> corrected = GetCorrectedObservation(item);
                // IsValid follows the corrected reading. The corrected wrapper is returned even
                // when that reading fails the check, while an invalid input yields null.
                IsValid = IsObservationValid(corrected?.Corrected);
                return corrected;
            }

            IsValid = false;
            return null;
        }

        private static bool IsObservationValid(AngularVelocityObservation observation)
        {
            return observation != null && observation.PitchVelocity.IsValid && observation.RollVelocity.IsValid && observation.HeadingVelocity.IsValid;
        }

        private void UpdateComparison(AngularVelocityObservation currentObs, AngularVelocityObservation baseObs)
        {
            // Nothing is published until both a corrected current reading and a base reading
            // exist.
            if (currentObs == null || baseObs == null)
                return;
            DeltaTime = currentObs.SystemTime - baseObs.SystemTime;
            DeltaPitchVelocity = currentObs.PitchVelocity - baseObs.PitchVelocity;
            DeltaRollVelocity = currentObs.RollVelocity - baseObs.RollVelocity;
            DeltaHeadingVelocity = currentObs.HeadingVelocity - baseObs.HeadingVelocity;
            // Published deltas are stamped with the later of the two times, for example current 10
            // s and base 8 s give DeltaTime 2 s stamped at 10 s.
            TimeSpan maxTimeSpan = TimeSpan.FromTicks(Math.Max(currentObs.SystemTime.Ticks, baseObs.SystemTime.Ticks));
            _deltaTimeDataSource.Publish(new TimeSpanObservation(maxTimeSpan, DeltaTime));
            _deltaVelocityDataSource.Publish( new AngularVelocityObservation(maxTimeSpan, ReferenceFrame.Body, DeltaPitchVelocity, DeltaRollVelocity, DeltaHeadingVelocity));
        }

        public override void SetBaseObservation(AngularVelocityObservation value)
        {
            BaseObservation = value;
            // Only a base change triggers a comparison here, using the latest corrected current
            // reading.
            UpdateComparison(CurrentObservation?.Corrected, BaseObservation);
        }
    }
}
