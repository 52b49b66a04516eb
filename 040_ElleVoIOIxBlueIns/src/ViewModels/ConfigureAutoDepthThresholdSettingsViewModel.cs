using System;
using System.ComponentModel;
using ElleVo.Common.Units;
using ElleVo.Framework;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    /// <summary>
    /// Controls editing of IxBlueIns auto mode configuration parameters.
    /// </summary>
    public sealed  class ConfigureAutoDepthThresholdSettingsViewModel : SaveableScreen, IDataErrorInfo
    {
        /// <summary>
        /// This enum is a bitmask with one bit per validated field, so that adding fields keeps the
        /// error flags independent of each other.
        /// </summary>
        [Flags]
        private enum PropertyFields
        {
            ThresholdDepth = 0x1
        }

        private readonly IxBlueIns ins;
        private IxBlueInsConfig localConfig;
        private PropertyFields propertyError;

        /// <summary>
        /// Initializes a new instance of the ConfigureAutoDepthThresholdSettingsViewModel class.
        /// </summary>
        /// <param name="ins">The ins device.</param>
        public ConfigureAutoDepthThresholdSettingsViewModel(IxBlueIns ins)
            : base(DialogButtons.OKApplyCancel)
        {
            this.DisplayName = LocalizedResources.Strings.AutoMode;
            this.ins = ins;
            // RevertChanges calls UpdateFrom on localConfig, so it must reference a config object
            // before this point.
            this.localConfig = new IxBlueInsConfig();
            this.RevertChanges();
        }

        /// <summary>
        /// Gets or sets the threshold depth for automatic position source.
        /// </summary>
        public Length ThresholdDepth
        {
            get
            {
                return localConfig.AutoPositionSwitchDepthThreshold;
            }
            set
            {
                localConfig.AutoPositionSwitchDepthThreshold = value;
                NotifyOfPropertyChange("ThresholdDepth");
            }
        }

        /// <summary>
        /// Gets or sets whether auto mode is enabled.
        /// </summary>
        public bool EnableAutoMode
        {
            get
            {
                return localConfig.AutoModeEnabled;
            }
            set
            {
                localConfig.AutoModeEnabled = value;
                NotifyOfPropertyChange("EnableAutoMode");
            }
        }

        /// <summary>
        /// Determines if the screen is valid and can be closed.
        /// The OK option should be disabled unless the screen is valid.
        /// </summary>
        /// <returns>True if the screen is valid to close.</returns>
        public override bool IsValid()
        {
            return !this.IsError();
        }

        /// <summary>
        /// Determines if any changes were made since the screen last was saved.
        /// </summary>
        /// <returns>True if there are any unsaved changes.</returns>
        public override bool HasChanges()
        {
            // Changes are detected by value equality between the local copy and the device's
            // current config.
            return !localConfig.Equals(this.ins.Config);
        }

        /// <summary>
        /// Saves any changes made in the screen.
        /// Should remove the edit markers (asterixes).
        /// </summary>
        public override void SaveChanges()
        {
            // The local copy is handed to the device. Edits made after this save are compared
            // against ins.Config from then on.
            this.ins.UpdateConfig(localConfig, true);
        }

        /// <summary>
        /// Revert any edited changes back to last saved values.
        /// </summary>
        public override void RevertChanges()
        {
            localConfig.UpdateFrom(this.ins.Config);
            // Refresh raises change notifications for all properties, so bound fields re-read the
            // reverted values and validation runs again.
            this.Refresh();
        }

        /// <summary>
        /// Should not be used since IsError() is implemented.
        /// </summary>
        public string Error
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// This value is only updated as a side effect of the IDataErrorInfo indexer. IsValid is
        /// therefore only as current as the last validation run by the bindings.
        /// </summary>
        bool error;
        /// <summary>
        /// Should be true if any property is currently in an error state.
        /// </summary>
        public bool IsError()
        {
            return error;
        }

        /// <summary>
        /// Gets the property error message for the property with the given name.
        /// Note that if there is no error then string.empty should be returned.
        /// </summary>
        /// <param name="property">The name of the property.</param>
        public string this[string property]
        {
            get 
            {
                string result = null;
                // The check is done in metres only. The feet figure in the message is the rounded
                // equivalent of 50 metres, which is about 164 feet.
                var msg = "Threshold must be between 0 and 50 metres (0 to 150 ft)";
                if (property == "ThresholdDepth")
                {
                    // Both limits are inclusive, so 0 and 50 metres are valid while 50.01 metres
                    // is rejected.
                    if (ThresholdDepth.Metres < 0 || ThresholdDepth.Metres > 50)
                    {
                        result = msg;
                        propertyError |= PropertyFields.ThresholdDepth;
                    }
                    else
                    {
                        propertyError &= ~(PropertyFields.ThresholdDepth);
                    }
                }
                // The error flag is recomputed on every indexer call, including calls for other
                // property names, from the bits accumulated so far.
                error = (int) propertyError > 0;
                return result;
            }
        }
    }
}
