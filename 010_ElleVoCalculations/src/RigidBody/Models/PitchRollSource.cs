/*
 * Turns raw pitch and roll readings from one sensor into corrected observations and compares them
 * with a base observation. ProcessNewObservation rejects a null reading or one with an invalid
 * angle, applies latency and mounting rotation through ApplyCorrection, and sets IsValid from the
 * corrected result. SetBaseObservation stores the base and, when a corrected current observation
 * exists, publishes time, pitch and roll differences on three children of the comparison data
 * source. The simulation loop feeds a zero-angle reading once per second until cancelled.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.Calculations.Models;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;
using Microsoft.Extensions.Logging;
using System.Xml.Linq;
using ElleVo.Calculations.RigidBody.ViewModels;
using DataSource = ElleVo.NavViewCore.Observations.DataSource;
using ElleVo.Common.Units;

namespace ElleVo.Calculations.RigidBody.Models
{
    public class PitchRollSource : ObservationSource<PitchRollObservation, PitchRollSensorConfig>, ISimulatedObservationSource
    {
        /// <summary>
        /// Children of ComparisonDataSource, created in the constructor; UpdateComparison publishes
        /// each delta to them with a shared time stamp.
        /// </summary>
        private readonly DataSource<TimeSpanObservation> _deltaTimeDataSource;
        private readonly DataSource<AngleObservation> _deltaPitchDataSource;
        private readonly DataSource<AngleObservation> _deltaRollDataSource;
        public PitchRollSource(
            RigidBodyCalculation rigidBodyCalculation,
            PitchRollSensorConfig config)
            : base(rigidBodyCalculation, config)
        {
            _deltaTimeDataSource = ComparisonDataSource.AddChild<TimeSpanObservation>("DeltaTime", "Delta time");
            _deltaPitchDataSource = ComparisonDataSource.AddChild<AngleObservation>("DeltaPitch", "Delta pitch");
            _deltaRollDataSource = ComparisonDataSource.AddChild<AngleObservation>("DeltaRoll", "Delta roll");
        }
        public TimeSpan DeltaTime { get; private set; }
        public Angle DeltaPitch { get; private set; }
        public Angle DeltaRoll { get; private set; }
        public CorrectedObservation<PitchRollObservation> GetCorrectedObservation(PitchRollObservation item)
        {
            // Keeps both the raw item and its corrected copy, tagged with this source's Id and the
            // config's MaxAge.
            return new CorrectedObservation<PitchRollObservation>(item, ApplyCorrection(item, Config), Id, Config.MaxAge);
        }
        static PitchRollObservation ApplyCorrection(PitchRollObservation observation, PitchRollSensorConfig config)
        {
            // With no rotation configured only the latency is subtracted; the angles and sigmas
            // are kept as read.
            if (config.Rotation.IsEmpty)
            {
                return new PitchRollObservation(
                    observation.SystemTime - config.Latency,
                    observation.Pitch,
                    observation.Roll,
                    observation.SigmaPitch,
                    observation.SigmaRoll
                );
            }
            // Sigmas combine in quadrature with the rotation's uncertainty: a 0.3° reading sigma
            // and a 0.4° rotation sigma give sqrt(0.09 + 0.16) = 0.5°.
            var pitchSigma = Angle.FromDegrees(Math.Sqrt(Math.Pow(observation.SigmaPitch.DecimalDegrees, 2) + Math.Pow(config.Rotation.XSigma.DecimalDegrees, 2)));
            var rollSigma = Angle.FromDegrees(Math.Sqrt(Math.Pow(observation.SigmaRoll.DecimalDegrees, 2) + Math.Pow(config.Rotation.YSigma.DecimalDegrees, 2)));
            // Rotation X is added to pitch and Y to roll, and each sum is normalized. Latency is
            // subtracted in both branches, so a reading at 10.2 s with 0.2 s latency is stamped
            // 10.0 s.
            return new PitchRollObservation(
                observation.SystemTime - config.Latency,
                (observation.Pitch + config.Rotation.X).Normalize(),
                (observation.Roll + config.Rotation.Y).Normalize(),
                pitchSigma,
                rollSigma
            );
        }

        public override CorrectedObservation<PitchRollObservation> ProcessNewObservation(PitchRollObservation item)
        {
            if (IsObservationValid(item))
            {
                var estimate = GetCorrectedObservation(item);
                // Validity is taken from the corrected observation, not the raw one; a null
                // estimate counts as invalid.
                IsValid = IsObservationValid(estimate?.Corrected);
                return estimate;
            }
            // An invalid reading clears IsValid and yields no estimate.
            IsValid = false;
            return null;
        }

        static bool IsObservationValid(PitchRollObservation observation)
        {
            if (observation is null)
            {
                return false;
            }
            // Only the two angles are checked; time and sigmas are not.
            return observation.Pitch.IsValid && observation.Roll.IsValid;
        }

        void UpdateComparison(PitchRollObservation currentObs, PitchRollObservation baseObs)
        {
            if (currentObs is null || baseObs is null)
            {
                return;
            }
            // Deltas are current minus base, so a positive DeltaTime means the current reading is
            // newer than the base.
            DeltaTime = currentObs.SystemTime - baseObs.SystemTime;
            DeltaPitch = (currentObs.Pitch - baseObs.Pitch).Normalize();
            DeltaRoll = (currentObs.Roll - baseObs.Roll).Normalize();
            // Published samples carry the later of the two system times, the first moment both
            // inputs existed.
            var systemTime = TimeSpan.FromTicks(Math.Max(currentObs.SystemTime.Ticks, baseObs.SystemTime.Ticks));
            _deltaTimeDataSource.Publish(new TimeSpanObservation(systemTime, DeltaTime));
            _deltaPitchDataSource.Publish(new AngleObservation(systemTime, DeltaPitch));
            _deltaRollDataSource.Publish(new AngleObservation(systemTime, DeltaRoll));
        }

        public override void SetBaseObservation(PitchRollObservation value)
        {
            BaseObservation = value;
            // The comparison uses the corrected current observation. Until one exists, the null
            // check in UpdateComparison publishes nothing.
            UpdateComparison(CurrentObservation?.Corrected, BaseObservation);
        }
        public async Task ExecuteSimulationAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                // The delay comes before each reading, so the first simulated observation appears
                // one second after start. Cancellation during the delay throws out of the method
                // instead of reaching the catch blocks.
                await Task.Delay(TimeSpan.FromSeconds(1.0), stoppingToken);
                try
                {
                    // Simulated readings use the current system time with zero angles and sigmas
                    // and go through the normal ProcessObservation path.
                    var obs = new PitchRollObservation(TimeController.SystemNow, Angle.Zero, Angle.Zero, Angle.Zero, Angle.Zero);
                    ProcessObservation(obs);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation raised while processing ends the loop. Any other exception is
                    // ignored, and the loop goes on.
                    break;
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
