/*
 * Edits the INS warning thresholds on a working copy of the device configuration and validates
 * each threshold through IDataErrorInfo. The constructor copies ins.Config into localConfig, and
 * every property reads and writes only that copy, so the device is left alone until SaveChanges
 * hands the copy to UpdateConfig and then calls Save. The indexer checks one property per call and
 * keeps failures as bits in propertyError. IsValid reads the flag the indexer last set, so
 * validity only covers properties the binding has already asked about. RevertChanges reloads the
 * copy from the device and refreshes every binding.
 */
namespace ElleVo.IO.IxBlueIns.ViewModels
{
    using System;
    using System.ComponentModel;
    using Common.Units;
    using Framework;

    /// <summary>
    /// View Model for the Warning Configuration screen
    /// </summary>
    public class WarningLevelsConfigurationViewModel : SaveableScreen, IDataErrorInfo
    {
        /// <summary>
        /// The device whose Config is the reference for HasChanges and RevertChanges, and the
        /// target of SaveChanges.
        /// </summary>
        private readonly IxBlueIns ins;

        /// <summary>
        /// Working copy of the configuration; every property edit lands here rather than on the
        /// device.
        /// </summary>
        private IxBlueInsConfig localConfig;

        /// <summary>
        /// One bit per property that is currently out of range; bits are set and cleared only
        /// inside the indexer.
        /// </summary>
        private PropertyFields propertyError;

        /// <summary>
        /// Result cached by the last indexer call: true while any bit in propertyError is set.
        /// </summary>
        private bool error;

        public WarningLevelsConfigurationViewModel(IxBlueIns ins)
            : base(DialogButtons.Ok | DialogButtons.Cancel)
        {
            DisplayName = "Warnings";
            this.ins = ins;
            localConfig = new IxBlueInsConfig(ins.Config);
            // Because RevertChanges is sealed, this call from the constructor cannot reach a
            // subclass override; it reloads the copy and raises a refresh for all bindings.
            RevertChanges();
        }

        /// <summary>
        /// Each member is a distinct power of two, so each property has its own error bit; for
        /// example, Position and Velocity both failing gives 1 | 16 = 17.
        /// </summary>
        [Flags]
        private enum PropertyFields
        {
            PositionWarningLevel = 1,

            DepthWarningLevel = 2,

            AttitudeWarningLevel = 4,

            HeadingWarningLevel = 8,

            VelocityWarningLevel = 16
        }

        public Length PositionWarningLevel
        {
            get
            {
                return localConfig.PositionWarningLevel;
            }

            set
            {
                localConfig.PositionWarningLevel = value;
                NotifyOfPropertyChange("PositionWarningLevel");
            }
        }

        public Length DepthWarningLevel
        {
            get
            {
                return localConfig.DepthWarningLevel;
            }

            set
            {
                localConfig.DepthWarningLevel = value;
                NotifyOfPropertyChange("DepthWarningLevel");
            }
        }

        public Angle AttitudeWarningLevel
        {
            get
            {
                return localConfig.AttitudeWarningLevel;
            }

            set
            {
                localConfig.AttitudeWarningLevel = value;
                NotifyOfPropertyChange("AttitudeWarningLevel");
            }
        }

        public Angle HeadingWarningLevel
        {
            get
            {
                return localConfig.HeadingWarningLevel;
            }

            set
            {
                localConfig.HeadingWarningLevel = value;
                NotifyOfPropertyChange("HeadingWarningLevel");
            }
        }

        public Speed VelocityWarningLevel
        {
            get
            {
                return localConfig.VelocityWarningLevel;
            }

            set
            {
                localConfig.VelocityWarningLevel = value;
                NotifyOfPropertyChange("VelocityWarningLevel");
            }
        }

        public override bool IsValid()
        {
            return !IsError();
        }

        /// <summary>
        /// Determines whether [has changes].
        /// </summary>
        /// <returns>
        /// A value indicating whether the target instance has any pending changes.
        /// </returns>
        public override bool HasChanges()
        {
            // Any threshold edited away from the device's current value makes the two
            // configurations unequal, so this returns true.
            return !localConfig.Equals(ins.Config);
        }

        /// <summary>
        /// Saves the changes.
        /// </summary>
        public override void SaveChanges()
        {
            // The working copy is applied to the device first, and only then is the device's Save
            // called.
            ins.UpdateConfig(localConfig, true);
            ins.Save();
        }

        /// <summary>
        /// Reverts the changes.
        /// </summary>
        public sealed override void RevertChanges()
        {
            localConfig.UpdateFrom(ins.Config);
            Refresh();
        }

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        /// <returns>
        /// An error message indicating what is wrong with this object. The default is an empty string ("").
        /// </returns>
        public string Error
        {
            get
            {
                // Always empty: errors are reported per property through the indexer only.
                return string.Empty;
            }
        }

        /// <summary>
        /// Checks if the class is in a error state.
        /// </summary>
        /// <returns>Error state of the class</returns>
        public bool IsError()
        {
            return error;
        }

        /// <summary>
        /// Gets the <see cref="System.String"/> with the specified object uid.
        /// </summary>
        /// <value>
        /// The error message
        /// </value>
        public string this[string property]
        {
            get
            {
                // Null tells the binding that the value is valid; a property name with no case
                // below also returns null and leaves the bits unchanged.
                string errorResult = null;

                switch (property)
                {
                    case "PositionWarningLevel":
                        // Both bounds are inclusive: 0 m and exactly 30 m pass, while 30.1 m or a
                        // negative length fails and sets bit 1.
                        if (PositionWarningLevel < Length.Empty || PositionWarningLevel > Length.FromMetres(30))
                        {
                            errorResult = "Valid Warning levels are between 0 and 30 m";
                            propertyError |= PropertyFields.PositionWarningLevel;
                        }
                        else
                        {
                            // Clearing with AND-NOT removes only this property's bit, so a
                            // corrected value drops its own error without touching the others.
                            propertyError &= ~PropertyFields.PositionWarningLevel;
                        }

                        break;

                    case "DepthWarningLevel":
                        if (DepthWarningLevel < Length.Empty || DepthWarningLevel > Length.FromMetres(30))
                        {
                            errorResult = "Valid Warning levels are between 0 and 30 m";
                            propertyError |= PropertyFields.DepthWarningLevel;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.DepthWarningLevel;
                        }

                        break;

                    case "AttitudeWarningLevel":
                        // The inclusive range is 0 to 15 degrees, so a negative angle is rejected
                        // as well.
                        if (AttitudeWarningLevel < Angle.Empty || AttitudeWarningLevel > Angle.FromDegrees(15))
                        {
                            errorResult = "Valid Warning levels are between 0 and 15 degrees";
                            propertyError |= PropertyFields.AttitudeWarningLevel;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.AttitudeWarningLevel;
                        }

                        break;

                    case "HeadingWarningLevel":
                        if (HeadingWarningLevel < Angle.Empty || HeadingWarningLevel > Angle.FromDegrees(15))
                        {
                            errorResult = "Valid Warning levels are between 0 and 15 degrees";
                            propertyError |= PropertyFields.HeadingWarningLevel;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.HeadingWarningLevel;
                        }

                        break;

                    case "VelocityWarningLevel":
                        // Same inclusive pattern in metres per second: 0 to 30 m/s passes.
                        if (VelocityWarningLevel < Speed.Zero || VelocityWarningLevel > Speed.FromMetersPerSecond(30))
                        {
                            errorResult = "Valid Warning levels are between 0 and 30 m/s";
                            propertyError |= PropertyFields.VelocityWarningLevel;
                        }
                        else
                        {
                            propertyError &= ~PropertyFields.VelocityWarningLevel;
                        }

                        break;
                }

                // Any set bit makes the value positive; for example, Depth failing alone gives 2 >
                // 0, so error stays true until Depth is revalidated within range.
                error = propertyError > 0 ? true : false;
                return errorResult;
            }
        }
    }
}
