/*
 * Edits one elevation sensor's settings through the generic single-sensor base. It adds a CMinusO
 * length that is stored on the sensor config itself, not on the view model.
 */
using System.Collections.ObjectModel;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.ViewModels {
    public class ConfigureElevationSensorViewModel: ConfigureSensorViewModel<ElevationSensorConfig, ElevationObservation> {
        public ConfigureElevationSensorViewModel (ElevationSensorConfig config,
            ObservableCollection<DataSource<ElevationObservation>> availableDataSources) :
            base (config, availableDataSources) {
            DisplayName = "Elevation";
        }

        /// <summary>
        /// Each get and set goes straight to the config object passed in, so an edit changes that
        /// object in place.
        /// </summary>
        public Length CMinusO {
            get => Config.CMinusO;
            set => Config.CMinusO = value;
        }
    }
}
