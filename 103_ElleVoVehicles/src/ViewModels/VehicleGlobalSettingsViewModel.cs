/*
 * Edits vehicle service settings on a private copy. The constructor clones the model into
 * localConfig, and each setter clamps the value and raises a notification. HasChanges compares the
 * copy with the model. SaveChanges copies values back into the model instance, and RevertChanges
 * clones the model again and refreshes the bindings.
 */
using System.Diagnostics.CodeAnalysis;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Vehicles.Models;

namespace ElleVo.Vehicles.ViewModels
{
    /// <summary>
    /// Encapsulates the Vehicle Service Settings view model
    /// </summary>
    public class VehicleGlobalSettingsViewModel : Framework.SaveableScreen
    {
        /// <summary>
        /// The working copy that every property reads and writes.
        /// </summary>
        private VehicleServiceSettings localConfig;

        /// <summary>
        /// The caller's instance. It is only changed by SaveChanges.
        /// </summary>
        private VehicleServiceSettings modelConfig;

        /// <summary>
        /// Creates an instance of the Vehicle Service Settings view model
        /// </summary>
        /// <param name="settings">The vehicle service settings model to respresent</param>
        /// <param name="buttons"></param>
        public VehicleGlobalSettingsViewModel(VehicleServiceSettings settings, Framework.DialogButtons buttons = Framework.DialogButtons.None) : base(buttons)
        {
            DisplayName = "Vehicle Service Settings";
            
            modelConfig = settings;
            // The copy constructor keeps edits off the model until they are saved.
            localConfig = new VehicleServiceSettings(settings);
        }

        public Speed NominalSpeed
        {
            get => localConfig.NominalSpeed;
            set
            {
                // Example: 0 knots is stored as 0.001 knots. There is no upper bound.
                localConfig.NominalSpeed =  MathHelpers.Clamp(value, Speed.FromKnots(0.001), Speed.Infinity);
                NotifyOfPropertyChange(nameof(NominalSpeed));
            }
        }

        public double SizeAtSpeed
        {
            get => localConfig.SizeAtSpeed;
            set
            {
                // Negative sizes are stored as 0.
                localConfig.SizeAtSpeed = MathHelpers.Clamp(value, 0, double.MaxValue);
                NotifyOfPropertyChange(nameof(SizeAtSpeed));
            }
        }

        public bool ScaleWithSpeed
        {
            get => localConfig.ScaleWithSpeed;
            set
            {
                localConfig.ScaleWithSpeed = value;
                NotifyOfPropertyChange(nameof(ScaleWithSpeed));
            }
        }

        public override bool HasChanges()
        {
            // Uses the settings' Equals on two separate instances. The result is true only when
            // that equality reports a difference.
            return !Equals(localConfig, modelConfig);
        }

        public override void SaveChanges()
        {
            // Copies values into the model in place, so other holders of the model see them.
            // localConfig stays a separate instance afterwards.
            modelConfig.UpdateFrom(localConfig);
        }

        public override void RevertChanges()
        {
            // A new clone replaces the copy, and Refresh raises notifications so bound fields read
            // the restored values.
            localConfig = new VehicleServiceSettings(modelConfig);
            Refresh();
        }
    }
}
