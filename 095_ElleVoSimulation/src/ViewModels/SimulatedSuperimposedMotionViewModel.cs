/*
 * Holds an editable working copy of a superimposed-motion simulation's settings: heave, surge and
 * sway amplitudes as lengths, pitch, roll and yaw amplitudes as angles, and a period. Assigning
 * the model through SimulatedHeadingRotation loads every working field via the public setters, so
 * their normalisation and period limit apply on load as well as on edit. Edits stay in the view
 * model until Save writes them all back. CanSave reports whether any working value differs from
 * the model, and Revert reloads from the same model instance to drop unsaved changes.
 */
using ElleVo.Common.Commands;
using ElleVo.Common.Units;
using ElleVo.Simulation.Models;
using System;
using System.Windows.Input;

namespace ElleVo.Simulation.ViewModels
{
    internal class SimulatedSuperimposedMotionViewModel : BaseSimulationViewModel
    {
        /// <summary>
        /// The model being edited; among the members shown, only Save writes to it.
        /// </summary>
        private SimulatedSuperimposedMotion simStrategy;

        private Length heaveAmplitude;

        private Angle pitchAmplitude;
        private Angle rollAmplitude;
        private Length surgeAmplitude;
        private Length swayAmplitude;
        private Angle yawAmplitude;
        private TimeSpan period;

        public SimulatedSuperimposedMotionViewModel(SimulatedSuperimposedMotion simulatedHeadingRotation, SimulationsViewModel parent) : base(parent)
        {
            // Assigning through the property rather than the field is what loads the working
            // values.
            SimulatedHeadingRotation = simulatedHeadingRotation;
            TypeName = SimulatedHeadingRotation.TypeName;
        }

        public override ISimulationStrategy BaseSimStrategy => SimulatedHeadingRotation;

        public SimulatedSuperimposedMotion SimulatedHeadingRotation
        {
            get => simStrategy;
            protected set
            {
                simStrategy = value;
                Name = simStrategy.Name;
                // Each value is built anew from the model's and assigned through its property, so
                // normalisation and change notifications apply.
                HeaveAmplitude = new Length(simStrategy.HeaveAmplitude);
                PitchAmplitude = new Angle(simStrategy.PitchAmplitude);
                RollAmplitude = new Angle(simStrategy.RollAmplitude);
                SurgeAmplitude = new Length(simStrategy.SurgeAmplitude);
                SwayAmplitude = new Length(simStrategy.SwayAmplitude);
                YawAmplitude = new Angle(simStrategy.YawAmplitude);
                // A model period below SimulatedSuperimposedMotion.MinPeriod is rejected by the
                // Period setter, so the working period keeps its earlier value.
                Period = new TimeSpan(simStrategy.Period.Ticks);
            }
        }

        public Length HeaveAmplitude
        {
            get => heaveAmplitude;
            // Unlike the other setters, heave has no equality check, so every assignment raises a
            // change notification.
            set
            {
                heaveAmplitude = value;
                RaisePropertyChanged();
            }
        }

        public Angle PitchAmplitude
        {
            get => pitchAmplitude;
            set
            {
                // The comparison uses the raw value before normalising, so an input that
                // normalises to the current amplitude is still stored and notified.
                if (value != pitchAmplitude)
                {
                    pitchAmplitude = value.NormalizePositive();
                    RaisePropertyChanged();
                }
            }
        }

        public Angle RollAmplitude
        {
            get => rollAmplitude;
            set
            {
                if (value != rollAmplitude)
                {
                    rollAmplitude = value.NormalizePositive();
                    RaisePropertyChanged();
                }
            }
        }

        public Length SurgeAmplitude
        {
            get => surgeAmplitude;
            set
            {
                if (value != surgeAmplitude)
                {
                    surgeAmplitude = value;
                    RaisePropertyChanged();
                }
            }
        }

        public Length SwayAmplitude
        {
            get => swayAmplitude;
            set
            {
                if (value != swayAmplitude)
                {
                    swayAmplitude = value;
                    RaisePropertyChanged();
                }
            }
        }

        public Angle YawAmplitude
        {
            get => yawAmplitude;
            set
            {
                if (value != yawAmplitude)
                {
                    yawAmplitude = value.NormalizePositive();
                    RaisePropertyChanged();
                }
            }
        }

        public TimeSpan Period
        {
            get => period;
            set
            {
                // A value shorter than MinPeriod is dropped without any notification, leaving the
                // working period unchanged.
                if (value != period && value >= SimulatedSuperimposedMotion.MinPeriod)
                {
                    period = value;
                    RaisePropertyChanged();
                }
            }
        }

        private static Length HeaveInc = Length.FromDistance(0.1);

        private static Angle AttitudeInc = Angle.FromDegrees(1);

        /// <summary>
        /// A new command is created on each read, and it steps the working heave, which reaches
        /// the model on Save.
        /// </summary>
        public ICommand IncreaseHeaveCommand => new RelayCommand(param => { HeaveAmplitude = HeaveAmplitude.Increment(); });

        public ICommand DecreaseHeaveCommand => new RelayCommand(param => { HeaveAmplitude = HeaveAmplitude.Decrement(); });


        public override void Save()
        {
            // Writes every working value back, not only the ones that changed.
            simStrategy.Name = Name;

            simStrategy.HeaveAmplitude = HeaveAmplitude;
            simStrategy.PitchAmplitude = PitchAmplitude;
            simStrategy.RollAmplitude = RollAmplitude;
            simStrategy.SurgeAmplitude = SurgeAmplitude;
            simStrategy.SwayAmplitude = SwayAmplitude;
            simStrategy.YawAmplitude = YawAmplitude;
            simStrategy.Period = period;
        }

        public override bool CanSave
        {
            get
            {
                // True as soon as any one of the eight working values differs from the model's.
                return name != simStrategy.Name
                    || heaveAmplitude != simStrategy.HeaveAmplitude
                    || pitchAmplitude != simStrategy.PitchAmplitude
                    || rollAmplitude != simStrategy.RollAmplitude
                    || surgeAmplitude != simStrategy.SurgeAmplitude
                    || swayAmplitude != simStrategy.SwayAmplitude
                    || yawAmplitude != simStrategy.YawAmplitude
                    || period != simStrategy.Period
                    ;
            }
        }

        public override void Revert()
        {
            // Reassigning the same model runs the loading setter again, which overwrites every
            // unsaved working value with the model's.
            SimulatedHeadingRotation = simStrategy;
        }
    }
}
