/*
 * Turns raw 2D position readings from one sensor into positions moved back through the lever arm,
 * then compares them with a base reading. Correction shifts the reading's time by the sensor
 * latency and looks up pitch-roll and heading at that time. It loads those and the position into a
 * BodyState and calls the reverse lever arm calculation. SetBaseObservation recomputes elapsed
 * time and the geodesic range and bearing from base to current, publishing them on two child data
 * sources.
 */
using System;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Common.Coordinates;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.Models
{
    public class Geographic2DSource : ObservationSource<Geographic2DObservation, Geographic2DSensorConfig>
    {
        private readonly DataSource<TimeSpanObservation> _deltaTimeDataSource;
        private readonly DataSource<DistanceAngleObservation> _deltaDistanceDataSource;

        public Geographic2DSource(RigidBodyCalculation rigidBodyCalculation, Geographic2DSensorConfig config) : base(rigidBodyCalculation, config)
        {
            _deltaTimeDataSource = ComparisonDataSource.AddChild<TimeSpanObservation>("DeltaTime", "Delta time");
            _deltaDistanceDataSource = ComparisonDataSource.AddChild<DistanceAngleObservation>("Delta", "Delta");
        }

        public TimeSpan DeltaTime { get; private set; }
        public Length DeltaDistance { get; private set; }
        public Angle DeltaAngle { get; private set; }

        private CorrectedObservation<Geographic2DObservation> GetCorrectedObservation(Geographic2DObservation item)
        {
            TimeSpan itemFactoredTime = item.SystemTime - Config.Latency;
            PitchRollObservation pitchRollObservation = RigidBodyCalculation.PitchRollCalculation.GetObservation(itemFactoredTime);
            HeadingObservation headingObservation = RigidBodyCalculation.HeadingCalculation.GetObservation(itemFactoredTime);
            // Heading is required only when the lever arm offset is non-empty; in that case a
            // missing heading yields null, and ProcessNewObservation then clears IsValid.
            if (headingObservation == null && !Config.LeverArm.Offset.IsEmpty)
                return null;
            BodyState bodyState = new BodyState();
            // The position is stored with the latency-shifted time so it matches the attitude
            // samples added next.
            bodyState.SetGeographic2DObservation(item, itemFactoredTime);
            if (headingObservation != null)
                bodyState.SetHeadingObservation(headingObservation);
            if (pitchRollObservation != null)
                bodyState.SetPitchRollObservation(pitchRollObservation);
            // The offset and its sigma are copied into new Engineering3D values rather than shared
            // with Config.
            LeverArm ship = new LeverArm { Offset = new Engineering3D(Config.LeverArm.Offset), SigmaOffset = new Engineering3D(Config.LeverArm.OffsetSigma) };

            // Config.PropagateErrors is passed straight through to the reverse lever arm
            // calculation.
            Geographic2DObservation corrected = LeverArmCalc.CalculateReverseLeverArm(bodyState, ship, Config.PropagateErrors).GetGeographic2DObservation();
            return new CorrectedObservation<Geographic2DObservation>(item, corrected, Id, Config.MaxAge);
        }

        public override CorrectedObservation<Geographic2DObservation> ProcessNewObservation(Geographic2DObservation item)
        {
            if (IsObservationValid(item))

            {
                CorrectedObservation<Geographic2DObservation> corrected = GetCorrectedObservation(item);
                // IsValid follows the corrected position, and the corrected wrapper is returned
                // even when that check fails.
                IsValid = IsObservationValid(corrected?.Corrected);
                return corrected;
            }
            IsValid = false;
            return null;
        }

        public override void SetBaseObservation(Geographic2DObservation value)
        {
            BaseObservation = value;
            UpdateComparison(CurrentObservation?.Corrected, BaseObservation);
        }

        private static bool IsObservationValid(Geographic2DObservation observation)
        {
            return observation != null && observation.Geographic2D.IsValid;
        }

        private void UpdateComparison(Geographic2DObservation currentObs, Geographic2DObservation baseObs)
        {
            // Unlike the other sources, positions are also checked for validity here, since the
            // geodesic inverse needs two valid points.
            if (currentObs == null || !currentObs.Geographic2D.IsValid || baseObs == null || !baseObs.Geographic2D.IsValid)
                return;
            DeltaTime = currentObs.SystemTime - baseObs.SystemTime;
            // Range and bearing run from the base point to the current point. For example, a
            // current point due north of the base gives a bearing of north.
            RangeBearing result = Geodesy.Instance.Working.Inverse(baseObs.Geographic2D, currentObs.Geographic2D);
            DeltaDistance = result.Range;
            DeltaAngle = result.Bearing;
            // Both deltas are stamped with the later of the two readings' times.
            TimeSpan maxTimeSpan = TimeSpan.FromTicks(Math.Max(currentObs.SystemTime.Ticks, baseObs.SystemTime.Ticks));
            _deltaTimeDataSource.Publish(new TimeSpanObservation( maxTimeSpan,DeltaTime) );
            _deltaDistanceDataSource.Publish(new DistanceAngleObservation(maxTimeSpan, result.Range, result.Bearing));
        }
    }
}
