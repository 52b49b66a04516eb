/*
 * Holds an editable working copy of a mounting rotation next to the last saved one, so that edits
 * can be tracked, committed or rolled back. The heading, roll and pitch properties read and write
 * the working copy and raise change notifications. The DVL variant adds a scale factor that
 * follows the same save and revert cycle.
 */
using System;
using ElleVo.Common.Rotations;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    public class MountingAngleViewModel : BindableObject
    {
        private Rotation3D originalMountingAngle;
        private Rotation3D mountingAngle;

        public MountingAngleViewModel(string name, Rotation3D mountingAngle)
        {
            Name       = name;
            originalMountingAngle    = mountingAngle;
            // The setters below change this object in place, so it is built with new rather than
            // taken from the argument, which is kept as the saved baseline.
            this.mountingAngle = new Rotation3D(mountingAngle);
        }

        public string Name { get; set; }
        
        public Rotation3D MountingAngle
        {
            get { return mountingAngle; }
            set
            {
                // This raises only MountingAngle's notification, not those of the three angle
                // properties.
                mountingAngle = value;
                NotifyOfPropertyChange(nameof(MountingAngle));
            }
        }
        
        public Angle InsHeading
        {
            get { return mountingAngle.Heading; }
            set
            {
                // Notification is raised only when the value differs.
                if (mountingAngle.Heading != value)
                {
                    mountingAngle.Heading = value;
                    NotifyOfPropertyChange(nameof(InsHeading));
                }
            }
        }

        public Angle InsRoll
        {
            get { return mountingAngle.Roll; }
            set
            {
                if (mountingAngle.Roll != value)
                {
                    mountingAngle.Roll = value;
                    NotifyOfPropertyChange(nameof(InsRoll));
                }
            }
        }

        public Angle InsPitch
        {
            get { return mountingAngle.Pitch; }
            set
            {
                if (mountingAngle.Pitch != value)
                {
                    mountingAngle.Pitch = value;
                    NotifyOfPropertyChange(nameof(InsPitch));
                }
            }
        }

        /// <summary>
        /// The DVL subclass returns true here.
        /// </summary>
        public virtual bool HasScaleFactor { get { return false; } }

        public virtual bool HasChanges() { return mountingAngle != originalMountingAngle; }

        public virtual void SaveChanges() { originalMountingAngle = new Rotation3D(mountingAngle); }

        public virtual void RevertChanges()
        {
            MountingAngle = new Rotation3D(originalMountingAngle);
            // The MountingAngle setter notifies only its own name, so bindings to the three angles
            // are told to refresh here.
            NotifyOfPropertyChange(nameof(InsHeading));
            NotifyOfPropertyChange(nameof(InsRoll));
            NotifyOfPropertyChange(nameof(InsPitch));
        }
    }

    public class DvlMountingAngleViewModel : MountingAngleViewModel
    {
        private double originalScaleFactor;
        private double scaleFactor;

        public DvlMountingAngleViewModel(string name, Rotation3D rotation, double scaleFactor)
        :base(name, rotation)
        {
            // Going through the property raises a change notification during construction.
            ScaleFactor         = scaleFactor;
            originalScaleFactor = scaleFactor;
        }

        public double ScaleFactor
        {
            get { return scaleFactor; }
            set
            {
                scaleFactor = value;
                NotifyOfPropertyChange(nameof(ScaleFactor));
            }
        }

        public override bool HasScaleFactor { get { return true; } }

        /// <summary>
        /// The scale factor counts as changed only beyond 1e-7. For example, 1.0 against 1.00000005
        /// differs by 5e-8 and is unchanged.
        /// </summary>
        public override bool HasChanges() { return (Math.Abs(ScaleFactor - originalScaleFactor) > 1e-7) || base.HasChanges(); }

        public override void SaveChanges()
        {
            originalScaleFactor = ScaleFactor;
            base.SaveChanges();
        }

        public override void RevertChanges()
        {
            // The scale factor is restored before the base class restores the rotation.
            ScaleFactor = originalScaleFactor;
            base.RevertChanges();
        }
    }
}
