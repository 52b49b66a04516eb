/*
 * A dialog for editing one sample of a sound velocity profile. All edits go to a private copy
 * (local), and the original stays unchanged until SaveChanges copies the copy back and tells the
 * profile it changed. HasChanges compares the copy with the original, and RevertChanges copies the
 * original back over the copy and refreshes every binding.
 */
using System;
using ElleVo.Acoustics.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Common.SeaWaterCalcs;
using ElleVo.Common.Units;
using Caliburn.Micro;
using ElleVo.Framework;

namespace ElleVo.Acoustics.ViewModels
{
    public class SoundVelocityViewModel : SaveableScreen
    {
        private SoundVelocityProfile profile;
        /// <summary>
        /// The working copy that all editable properties read from and write to.
        /// </summary>
        private SoundVelocity local;
        private SoundVelocity soundVelocity;

        public SoundVelocityViewModel(SoundVelocity soundVelocity, SoundVelocityProfile profile)
            : base(DialogButtons.OKCancel)
        {
            this.profile = profile;
            this.soundVelocity = soundVelocity;
            // The copy is made first, because the property setters below write into it. Each value
            // is then set again from the original, wrapped in a new unit instance.
            this.local = new SoundVelocity(soundVelocity);
            Depth = new Length(soundVelocity.Depth);
            Velocity = new Speed(soundVelocity.Velocity);
            Density = new Density(soundVelocity.Density);
            Temperature = new Temperature(soundVelocity.Temperature);
            Conductivity = new Conductivity(soundVelocity.Conductivity);
            CalculatedVelocity = new Speed(soundVelocity.CalculatedVelocity);
            Pressure = new Pressure(soundVelocity.Pressure);
            IsUsed = soundVelocity.IsUsed;
            Salinity = soundVelocity.Salinity;
        }

        public SoundVelocity SoundVelocity
        {
            get { return soundVelocity; }
            // Replacing this changes what HasChanges compares against and what SaveChanges writes
            // into.
            set { soundVelocity = value; }
        }

        public Length Depth
        {
            get { return local.Depth; }
            set
            {
                local.Depth = value;
                NotifyOfPropertyChange("Depth");
            }
        }

        /// <summary>
        /// Read from the original, not the copy, so unsaved edits do not show here.
        /// </summary>
        public Length StandardOceanDepth
        {
            get { return soundVelocity.StandardOceanDepth; }
        }

        /// <summary>
        /// Also read from the original sample.
        /// </summary>
        public Length Deviation
        {
            get { return soundVelocity.DepthDeviation; }
        }

        /// <summary>
        /// Computed from the edited depth through Inverse. Setting Depth raises no notification for
        /// Height.
        /// </summary>
        public Length Height
        {
            get { return Depth.Inverse(); }
        }

        public Speed Velocity
        {
            get { return local.Velocity; }
            set
            {
                local.Velocity = value;
                NotifyOfPropertyChange("Velocity");
            }
        }

        public Speed CalculatedVelocity
        {
            get { return local.CalculatedVelocity; }
            set
            {
                local.CalculatedVelocity = value;
                NotifyOfPropertyChange("CalculatedVelocity");
            }
        }

        public double Salinity
        {
            get { return local.Salinity; }
            set
            {
                local.Salinity = value;
                NotifyOfPropertyChange("Salinity");
            }
        }

        public Pressure Pressure
        {
            get { return local.Pressure; }
            set
            {
                local.Pressure = value;
                NotifyOfPropertyChange("Pressure");
            }
        }

        public Density Density
        {
            get { return local.Density; }
            set
            {
                local.Density = value;
                NotifyOfPropertyChange("Density");
            }
        }

        public Temperature Temperature
        {
            get { return local.Temperature; }
            set
            {
                local.Temperature = value;
                NotifyOfPropertyChange("Temperature");
            }
        }

        public Conductivity Conductivity
        {
            get { return local.Conductivity; }
            set
            {
                local.Conductivity = value;
                NotifyOfPropertyChange("Conductivity");
            }
        }

        public bool IsUsed
        {
            get { return local.IsUsed; }
            set
            {
                local.IsUsed = value;
                NotifyOfPropertyChange("IsUsed");
            }
        }

        public override bool HasChanges()
        {
            // Relies on SoundVelocity.Equals to compare the edited copy with the original.
            return !local.Equals(soundVelocity);
        }

        public override void SaveChanges()
        {
            // The copy goes into the original first, then the profile is notified, so listeners
            // see the new values.
            soundVelocity.UpdateFrom(local);
            profile.NotifyChanged();
        }

        public override void RevertChanges()
        {
            local.UpdateFrom(soundVelocity);
            // Refresh raises notifications for every property, so the view shows the values that
            // were copied back.
            Refresh();
        }
    }
}
