/*
 * Turns raw elevation readings from one sensor into lever-arm reduced readings, compares them with
 * a base reading, and can also generate simulated readings. Correction looks up pitch and roll
 * from the pitch-roll calculation at the reading's time minus the sensor latency. The reading,
 * latency, C-O offset and its sigma, the lever arm and those angles then go to LeverArmCalc.
 * SetBaseObservation recomputes the time and elevation differences and publishes them on two child
 * data sources. ExecuteSimulationAsync feeds a synthetic reading through ProcessObservation once a
 * second until cancelled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.Models
{
    public class ElevationSource : ObservationSource<ElevationObservation, ElevationSensorConfig>, ISimulatedObservationSource
    {
        private readonly DataSource<TimeSpanObservation> _deltaTimeDataSource;
        private readonly DataSource<DistanceObservation> _deltaElevationDataSource;

        public ElevationSource(RigidBodyCalculation rigidBodyCalculation, ElevationSensorConfig config) : base(rigidBodyCalculation, config)
        {
            _deltaTimeDataSource = ComparisonDataSource.AddChild<TimeSpanObservation>("DeltaTime", "Delta time");
            _deltaElevationDataSource = ComparisonDataSource.AddChild<DistanceObservation>("DeltaElevation", "Delta elevation");
        }

        public TimeSpan DeltaTime { get; private set; }
        public Length DeltaElevation { get; private set; }

        public CorrectedObservation<ElevationObservation> GetCorrectedObservation(ElevationObservation item)
        {

            // Attitude is sampled at the latency-shifted time, for example a reading at 12.0 s
            // with 0.2 s latency uses pitch and roll at 11.8 s.
            TimeSpan itemFactoredTime = item.SystemTime - Config.Latency;
            PitchRollObservation pitchRollObservation = RigidBodyCalculation.PitchRollCalculation.GetObservation(itemFactoredTime);
            // If no pitch-roll observation exists for that time, all four angles stay Angle.Empty
            // and are passed on that way.
            Angle itemFactoredPitch = Angle.Empty;
            Angle itemFactoredPitchSigma = Angle.Empty;
            Angle itemFactoredRoll = Angle.Empty;
            Angle itemFactoredRollSigma = Angle.Empty;
            if (pitchRollObservation != null)
            {
                itemFactoredPitch = pitchRollObservation.Pitch;
                itemFactoredPitchSigma = pitchRollObservation.SigmaPitch;
                itemFactoredRoll = pitchRollObservation.Roll;
                itemFactoredRollSigma = pitchRollObservation.SigmaRoll;
            }

            // The reduction receives the raw reading, not the shifted time, together with the
            // latency itself.
            ElevationObservation corrected = LeverArmCalc.CalculateReducedElevationObservation(item, Config.Latency, 
                Config.CMinusO, Config.SigmaCMinusO, 
                Config.LeverArm.Offset, Config.LeverArm.OffsetSigma, 
                itemFactoredPitch, itemFactoredPitchSigma, 
                itemFactoredRoll, itemFactoredRollSigma, true);
            return new CorrectedObservation<ElevationObservation>(item, corrected, Id, Config.MaxAge);
        }

        public override CorrectedObservation<ElevationObservation> ProcessNewObservation(ElevationObservation item)
        {
            // Only a non-null reading with a valid Elevation is corrected; anything else clears
            // IsValid and returns null.
            if (IsObservationValid(item))
            {
                CorrectedObservation<ElevationObservation> corrected = GetCorrectedObservation(item);
                // IsValid reflects the corrected reading, but the corrected wrapper is returned
                // whether or not it passed.
                IsValid = IsObservationValid(corrected?.Corrected);
                return  corrected ;
            }
            IsValid = false;
            return null;
        }

        private static bool IsObservationValid(ElevationObservation observation)
        {
            return observation != null && observation.Elevation.IsValid;
        }

        private void UpdateComparison(ElevationObservation currentObs, ElevationObservation baseObs)
        {
            {
                // Both readings are needed before any delta is computed or published.
                if (currentObs == null || baseObs == null)
                    return;
                DeltaTime = currentObs.SystemTime - baseObs.SystemTime;
                DeltaElevation = currentObs.Elevation - baseObs.Elevation;
                // The later of the two times stamps both published deltas; DeltaElevation is
                // current minus base, so a current 5 m against a base 3 m gives 2 m.
                TimeSpan maxTimeSpan = TimeSpan.FromTicks(Math.Max(currentObs.SystemTime.Ticks, baseObs.SystemTime.Ticks));
                _deltaTimeDataSource.Publish(new TimeSpanObservation(maxTimeSpan, DeltaTime) );
                _deltaElevationDataSource.Publish(new DistanceObservation(maxTimeSpan, DeltaElevation));
            }
        }

        public override void SetBaseObservation(ElevationObservation value)
        {
            BaseObservation = value;
            UpdateComparison(CurrentObservation?.Corrected, BaseObservation);
        }

        public async Task ExecuteSimulationAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                // The delay throws OperationCanceledException when the token is cancelled, which
                // ends the method through the caller rather than the catch below.
                await Task.Delay(TimeSpan.FromSeconds(1), stoppingToken);
                try { 
                    // Each tick builds a reading stamped with TimeController.SystemNow and zero
                    // lengths, then runs it through the normal processing path.
                    ElevationObservation observation = new ElevationObservation(TimeController.SystemNow, Length.Zero, Length.Zero);
                    ProcessObservation(observation);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch(Exception)
                {
                }
            }
        }
    }
}
