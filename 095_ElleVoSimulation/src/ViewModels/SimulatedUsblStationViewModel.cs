/*
 * Buffers one USBL station's name, range, bearing and heading offset for editing. The constructor
 * and RevertChanges load these values from the model, HasChanges compares them with it, and
 * SaveChanges writes them back.
 */
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Simulation.Models;

using ElleVo.Common.Coordinates;
using ElleVo.Common;
using System;

namespace ElleVo.Simulation.ViewModels
{
    internal class SimulatedUsblStationViewModel : SaveableScreen
    {
        private readonly SimulatedUsblStation model;

        public SimulatedUsblStation Model => model;

        /// <summary>
        /// Fields start empty, so RevertChanges is called here to load them from the model and
        /// raise their change notifications.
        /// </summary>
        public SimulatedUsblStationViewModel(SimulatedUsblStation item)
            : base(DialogButtons.SaveButton | DialogButtons.RevertButton)
        {
            this.model = item;
            RevertChanges();
        }

        private String name;

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                NotifyOfPropertyChange("Name");
            }
        }

        private Length range;
        public Length Range
        {
            get { return range; }
            set
            {
                range = value;
                NotifyOfPropertyChange(nameof(Range));
            }
        }

        private Angle bearing;
        public Angle Bearing
        {
            get { return bearing; }
            set
            {
                bearing = value;
                NotifyOfPropertyChange(nameof(Bearing));
            }
        }

        private Angle headingOffset;

        public Angle HeadingOffset
        {
            get { return headingOffset; }
            set
            {
                headingOffset = value;
                NotifyOfPropertyChange(nameof(HeadingOffset));
            }
        }


        /// <summary>
        /// True if any of the four values differs from the model, using each type's != operator.
        /// </summary>
        public override bool HasChanges()
        {
            return (this.Name != model.Name) 
                || (this.Range != model.Range)
                || (this.Bearing != model.Bearing)
                || (this.HeadingOffset != model.HeadingOffset);
        }

        /// <summary>
        /// Writes the backing fields straight into the model; nothing is raised because the
        /// view-model values do not change.
        /// </summary>
        public override void SaveChanges()
        {
            model.Name = name;
            model.Range = range;
            model.Bearing = bearing;
            model.HeadingOffset = headingOffset;
        }

        /// <summary>
        /// Goes through the property setters so each reloaded value raises its change notification.
        /// </summary>
        public override void RevertChanges()
        {
            Name = model.Name;
            Range = model.Range;
            Bearing = model.Bearing;
            HeadingOffset = model.HeadingOffset;
        }
    }
}
