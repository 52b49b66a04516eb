/*
 * Buffers edits to a SimulatedHeadingRotation model: assigning the SimulatedHeadingRotation
 * property copies the model's name, heading, peak and period into private fields through their
 * notifying setters, so the bound editor shows them. Edits change only those fields until Save
 * copies them back onto the same model instance. CanSave compares each buffered value with the
 * model, and Revert reassigns the held model to itself so the setter overwrites every buffered
 * value.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Simulation.Models;

namespace ElleVo.Simulation.ViewModels
{
    /// <summary>
    /// Edits a SimulatedHeadingRotation; the values are buffered until Save.
    /// </summary>
    class SimulatedHeadingRotationViewModel : BaseSimulationViewModel
    {
        private SimulatedHeadingRotation simStrategy;
        private Angle heading;
        private Angle peak;
        private TimeSpan period;

        public SimulatedHeadingRotationViewModel(SimulatedHeadingRotation simulatedHeadingRotation, SimulationsViewModel parent)
            : base(parent)
        {
            // Assigning through the property rather than the field is what loads the buffered
            // values and raises their change notifications.
            SimulatedHeadingRotation = simulatedHeadingRotation;
            TypeName = SimulatedHeadingRotation.TypeName;
        }

        public override ISimulationStrategy BaseSimStrategy => simStrategy;

        public SimulatedHeadingRotation SimulatedHeadingRotation
        {
            get { return simStrategy; }
            protected set
            {
                simStrategy = value;
                Name = simStrategy.Name;
                Heading = simStrategy.Heading;
                Peak = simStrategy.Peak;
                Period = simStrategy.Period;
            }
        }

        public Angle Heading
        {
            get { return heading; }
            set
            {
                heading = value;
                OnPropertyChanged(nameof(Heading));
            }
        }

        public Angle Peak
        {
            get { return peak; }
            set
            {
                peak = value;
                OnPropertyChanged(nameof(Peak));
            }
        }

        public TimeSpan Period
        {
            get { return period; }
            set
            {
                period = value;
                OnPropertyChanged(nameof(Period));
            }
        }

        public override void Save()
        {
            simStrategy.Name = Name;
            simStrategy.Heading = heading;
            simStrategy.Peak = peak;
            simStrategy.Period = period;
        }

        /// <summary>
        /// True as soon as one buffered value compares unequal to the model's; it turns false again
        /// once each edited value is set back to one equal to the model's.
        /// </summary>
        public override bool CanSave => name != simStrategy.Name
            || heading != simStrategy.Heading
            || peak != simStrategy.Peak
            || period != simStrategy.Period;

        public override void Revert()
        {
            // Passing the held model back through its own setter discards all unsaved edits.
            SimulatedHeadingRotation = simStrategy;
        }
    }
}
