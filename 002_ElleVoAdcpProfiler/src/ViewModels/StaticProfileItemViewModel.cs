/*
 * Lets a user edit a StaticProfileItem in an OK/Cancel dialog, working on a copy so the original
 * changes only when SaveChanges runs. The velocity can be entered as x and y components or as
 * speed and azimuth. Whichever pair is active pushes its values into the other pair. Speed and
 * azimuth exist only in this view model.
 */
namespace ElleVo.AdcpProfiler.ViewModels
{
    using System;
    using System.Collections.Generic;
    using ElleVo.AdcpProfiler.Models;
    using ElleVo.AdcpProfiler.Models.Status;
    using ElleVo.AdcpProfiler.NetworkServices;
    using ElleVo.Common.Units;
    using ElleVo.Framework;

    internal class StaticProfileItemViewModel : SaveableScreen
    {
        private readonly StaticProfileItem model;

        /// <summary>
        /// Working copy that every setter edits. It is compared with model to detect changes and
        /// copied back on save.
        /// </summary>
        private StaticProfileItem local;

        /// <summary>
        /// Speed and azimuth are derived from the components and kept only here, so HasChanges
        /// ignores them.
        /// </summary>
        private Speed speed;

        private Angle azimuth;

        private VelocityEntry velocityEntry;

        public StaticProfileItemViewModel(StaticProfileItem model)
            : base(DialogButtons.OkCancel)
        {
            this.model = model;
            this.local = new StaticProfileItem(model);
            // Fills speed and azimuth only if the entry mode is already XY. Otherwise they keep
            // their default values until RevertChanges runs or the user enters them.
            this.UpdateSpeedAngle();
        }

        public StaticProfileItem Model
        {
            get { return this.model; }
        }

        public Length Elevation
        {
            get { return this.local.Elevation; }
            set
            {
                this.local.Elevation = value;
                this.NotifyOfPropertyChange("Elevation");
            }
        }

        public Speed VelocityX
        {
            get { return this.local.VelocityX; }
            set
            {
                this.local.VelocityX = value;
                this.NotifyOfPropertyChange("VelocityX");
                this.UpdateSpeedAngle();
            }
        }

        public Speed VelocityY
        {
            get { return this.local.VelocityY; }
            set
            {
                this.local.VelocityY = value;
                this.NotifyOfPropertyChange("VelocityY");
                this.UpdateSpeedAngle();
            }
        }

        public Speed Speed
        {
            get { return this.speed; }
            set
            {
                this.speed = value;
                this.NotifyOfPropertyChange("Speed");
                this.UpdateXY();
            }
        }

        public Angle Azimuth
        {
            get { return this.azimuth; }
            set
            {
                this.azimuth = value;
                this.NotifyOfPropertyChange("Azimuth");
                this.UpdateXY();
            }
        }

        /// <summary>
        /// Turns speed and azimuth into components, and only in speed-angle mode. The azimuth is
        /// passed through Inverse and shifted by 90 degrees to give the angle used with cos and
        /// sin. The VelocityX and VelocityY setters it calls run UpdateSpeedAngle, which does
        /// nothing in this mode, so the two update methods never call each other in a loop.
        /// </summary>
        private void UpdateXY()
        {
            if (this.IsSpeedAngle)
            {
                double amagnitude = this.Speed.MetresPerSecond;
                Angle direction = this.Azimuth;
                direction = direction.Inverse() + Angle.FromDegrees(90.0);
                double radians = direction.Radians;
                double x = amagnitude * Math.Cos(radians);
                double y = amagnitude * Math.Sin(radians);
                this.VelocityX = Speed.FromMetersPerSecond(x);
                this.VelocityY = Speed.FromMetersPerSecond(y);
            }
        }

        /// <summary>
        /// Counterpart of UpdateXY, run only in XY mode. The azimuth comes from Angle.Bearing of
        /// the components and the speed is their Euclidean length: x = 3, y = 4 gives 5 m/s. The
        /// Speed and Azimuth setters call UpdateXY, which does nothing in XY mode.
        /// </summary>
        private void UpdateSpeedAngle()
        {
            if (this.IsXY)
            {
                this.Azimuth = Angle.Bearing(this.VelocityX, this.VelocityY);
                double x = this.VelocityX.MetresPerSecond;
                double y = this.VelocityY.MetresPerSecond;
                double magnitude = Math.Sqrt(x * x + y * y);
                this.Speed = Speed.FromMetersPerSecond(magnitude);
            }
        }

        public IEnumerable<Tuple<VelocityEntry, string>> VelocityEntryOptions
        {
            get
            {
                yield return Tuple.Create(VelocityEntry.SpeedAngle, "s,θ");
                yield return Tuple.Create(VelocityEntry.XY, "x,y");
            }
        }

        /// <summary>
        /// Switching mode only changes which pair drives the other and recomputes no values. IsXY
        /// and IsSpeedAngle are derived from this field, so their change notifications are raised
        /// here too.
        /// </summary>
        public VelocityEntry VelocityEntry
        {
            get
            {
                return this.velocityEntry;
            }
            set
            {
                this.velocityEntry = value;
                this.NotifyOfPropertyChange("VelocityEntry");
                this.NotifyOfPropertyChange("IsSpeedAngle");
                this.NotifyOfPropertyChange("IsXY");
            }
        }
        public bool IsXY
        {
            get
            {
                return this.VelocityEntry == VelocityEntry.XY;
            }
        }

        public bool IsSpeedAngle
        {
            get
            {
                return this.VelocityEntry == VelocityEntry.SpeedAngle;
            }
        }

        public override bool HasChanges()
        {
            return !this.local.Equals(this.model);
        }

        public override void SaveChanges()
        {
            this.model.UpdateFrom(this.local);
        }

        public override void RevertChanges()
        {
            this.local.UpdateFrom(this.model);
            // Speed and azimuth are recomputed on the backing fields rather than through the
            // setters, so no cross-update runs, whatever the mode. Refresh then re-notifies the
            // bindings.
            this.azimuth = Angle.Bearing(this.local.VelocityX, this.local.VelocityY);
            double x = this.local.VelocityX.MetresPerSecond;
            double y = this.local.VelocityY.MetresPerSecond;
            this.speed = Speed.FromMetersPerSecond(Math.Sqrt(x * x + y * y));
            this.Refresh();
        }
    }
}
