/*
 * Holds an editable copy of a SimulatedImu: rate and rate-amplitude values for pitch, roll and
 * yaw, acceleration and acceleration-amplitude values along X, Y and Z, a period and the name. The
 * SimulatedImu setter pulls every value from the model into private fields through the notifying
 * properties, so the bound editor refreshes; edits then change only those fields. Save pushes all
 * thirteen values plus the name back onto the model instance, CanSave reports whether any buffered
 * value differs from the model, and Revert reloads by reassigning the held model.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Simulation.Models;

namespace ElleVo.Simulation.ViewModels
{
    /// <summary>
    /// Edits a SimulatedImu; the values are buffered until Save.
    /// </summary>
    class SimulatedImuViewModel : BaseSimulationViewModel
    {
        /// <summary>
        /// The model under edit; it receives the buffered values only when Save runs.
        /// </summary>
        private SimulatedImu simStrategy;
        /// <summary>
        /// Buffered copies: each field mirrors one model property, is loaded by the SimulatedImu
        /// setter and is written back by Save.
        /// </summary>
        private AngularVelocity pitchRate;
        private AngularVelocity pitchRateAmplitude;
        private AngularVelocity rollRate;
        private AngularVelocity rollRateAmplitude;
        private AngularVelocity yawRate;
        private AngularVelocity yawRateAmplitude;
        private LinearAcceleration accelerationX;
        private LinearAcceleration accelerationXAmplitude;
        private LinearAcceleration accelerationY;
        private LinearAcceleration accelerationYAmplitude;
        private LinearAcceleration accelerationZ;
        private LinearAcceleration accelerationZAmplitude;
        private TimeSpan period;

        public SimulatedImuViewModel(SimulatedImu simulatedImu, SimulationsViewModel parent)
            : base(parent)
        {
            // Assigning through the property, not the field, fills every buffered value and raises
            // a change notification for each.
            SimulatedImu = simulatedImu;
            TypeName = SimulatedImu.TypeName;
        }

        public override ISimulationStrategy BaseSimStrategy => simStrategy;

        public SimulatedImu SimulatedImu
        {
            get { return simStrategy; }
            protected set
            {
                simStrategy = value;
                // Name is loaded first, then the values in the same order Save writes them; no
                // step depends on another, since each setter only stores and notifies.
                Name = simStrategy.Name;
                PitchRate = simStrategy.PitchRate;
                PitchRateAmplitude = simStrategy.PitchRateAmplitude;
                RollRate = simStrategy.RollRate;
                RollRateAmplitude = simStrategy.RollRateAmplitude;
                YawRate = simStrategy.YawRate;
                YawRateAmplitude = simStrategy.YawRateAmplitude;
                AccelerationX = simStrategy.AccelerationX;
                AccelerationXAmplitude = simStrategy.AccelerationXAmplitude;
                AccelerationY = simStrategy.AccelerationY;
                AccelerationYAmplitude = simStrategy.AccelerationYAmplitude;
                AccelerationZ = simStrategy.AccelerationZ;
                AccelerationZAmplitude = simStrategy.AccelerationZAmplitude;
                Period = simStrategy.Period;
            }
        }

        public AngularVelocity PitchRate
        {
            get { return pitchRate; }
            set
            {
                // The setter makes no equality check, so PropertyChanged is raised even when the
                // value is unchanged; every property in this class behaves the same way.
                pitchRate = value;
                OnPropertyChanged(nameof(PitchRate));
            }
        }

        public AngularVelocity PitchRateAmplitude
        {
            get { return pitchRateAmplitude; }
            set
            {
                pitchRateAmplitude = value;
                OnPropertyChanged(nameof(PitchRateAmplitude));
            }
        }

        public AngularVelocity RollRate
        {
            get { return rollRate; }
            set
            {
                rollRate = value;
                OnPropertyChanged(nameof(RollRate));
            }
        }

        public AngularVelocity RollRateAmplitude
        {
            get { return rollRateAmplitude; }
            set
            {
                rollRateAmplitude = value;
                OnPropertyChanged(nameof(RollRateAmplitude));
            }
        }

        public AngularVelocity YawRate
        {
            get { return yawRate; }
            set
            {
                yawRate = value;
                OnPropertyChanged(nameof(YawRate));
            }
        }

        public AngularVelocity YawRateAmplitude
        {
            get { return yawRateAmplitude; }
            set
            {
                yawRateAmplitude = value;
                OnPropertyChanged(nameof(YawRateAmplitude));
            }
        }

        /// <summary>
        /// Acceleration values are buffered like the rates; a new field must also be added to the
        /// SimulatedImu setter, Save and CanSave, or it will not load, persist or enable saving.
        /// </summary>
        public LinearAcceleration AccelerationX
        {
            get { return accelerationX; }
            set
            {
                accelerationX = value;
                OnPropertyChanged(nameof(AccelerationX));
            }
        }

        public LinearAcceleration AccelerationXAmplitude
        {
            get { return accelerationXAmplitude; }
            set
            {
                accelerationXAmplitude = value;
                OnPropertyChanged(nameof(AccelerationXAmplitude));
            }
        }

        public LinearAcceleration AccelerationY
        {
            get { return accelerationY; }
            set
            {
                accelerationY = value;
                OnPropertyChanged(nameof(AccelerationY));
            }
        }

        public LinearAcceleration AccelerationYAmplitude
        {
            get { return accelerationYAmplitude; }
            set
            {
                accelerationYAmplitude = value;
                OnPropertyChanged(nameof(AccelerationYAmplitude));
            }
        }

        public LinearAcceleration AccelerationZ
        {
            get { return accelerationZ; }
            set
            {
                accelerationZ = value;
                OnPropertyChanged(nameof(AccelerationZ));
            }
        }

        public LinearAcceleration AccelerationZAmplitude
        {
            get { return accelerationZAmplitude; }
            set
            {
                accelerationZAmplitude = value;
                OnPropertyChanged(nameof(AccelerationZAmplitude));
            }
        }

        public TimeSpan Period
        {
            get { return period; }
            set
            {
                // TimeSpan compares by ticks in CanSave, so a change of a single tick is enough to
                // enable saving.
                period = value;
                OnPropertyChanged(nameof(Period));
            }
        }

        /// <summary>
        /// Writes each buffered value onto the held model instance itself rather than onto a copy,
        /// so anything else referencing that model sees the new values.
        /// </summary>
        public override void Save()
        {
            simStrategy.Name = Name;
            simStrategy.PitchRate = pitchRate;
            simStrategy.PitchRateAmplitude = pitchRateAmplitude;
            simStrategy.RollRate = rollRate;
            simStrategy.RollRateAmplitude = rollRateAmplitude;
            simStrategy.YawRate = yawRate;
            simStrategy.YawRateAmplitude = yawRateAmplitude;
            simStrategy.AccelerationX = accelerationX;
            simStrategy.AccelerationXAmplitude = accelerationXAmplitude;
            simStrategy.AccelerationY = accelerationY;
            simStrategy.AccelerationYAmplitude = accelerationYAmplitude;
            simStrategy.AccelerationZ = accelerationZ;
            simStrategy.AccelerationZAmplitude = accelerationZAmplitude;
            simStrategy.Period = period;
        }

        /// <summary>
        /// Example: with the model's Period at 10 s, editing the buffered Period to 12 s makes this
        /// true; setting it back to 10 s makes it false again if no other value differs.
        /// </summary>
        public override bool CanSave => name != simStrategy.Name
            || pitchRate != simStrategy.PitchRate
            || pitchRateAmplitude != simStrategy.PitchRateAmplitude
            || rollRate != simStrategy.RollRate
            || rollRateAmplitude != simStrategy.RollRateAmplitude
            || yawRate != simStrategy.YawRate
            || yawRateAmplitude != simStrategy.YawRateAmplitude
            || accelerationX != simStrategy.AccelerationX
            || accelerationXAmplitude != simStrategy.AccelerationXAmplitude
            || accelerationY != simStrategy.AccelerationY
            || accelerationYAmplitude != simStrategy.AccelerationYAmplitude
            || accelerationZ != simStrategy.AccelerationZ
            || accelerationZAmplitude != simStrategy.AccelerationZAmplitude
            || period != simStrategy.Period;

        public override void Revert()
        {
            // Reassigns the held model to itself so its setter overwrites all thirteen values and
            // the name, discarding unsaved edits.
            SimulatedImu = simStrategy;
        }
    }
}
