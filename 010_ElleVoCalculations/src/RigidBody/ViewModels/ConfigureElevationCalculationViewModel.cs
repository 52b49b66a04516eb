/*
 * Builds the elevation configuration screen on the same generic multi-sensor base as the angular
 * velocity one. It passes the calculation's sensor list, a title, the data sources and two
 * factories, one for a blank elevation sensor config and one that wraps a config and the sources
 * in its per-sensor editor.
 */
using System.Collections.ObjectModel;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.ViewModels {
    public class ConfigureElevationCalculationViewModel : ConfigureSensorsViewModel<ElevationSensorConfig, ElevationObservation, ConfigureElevationSensorViewModel> {
        /// <summary>
        /// The sources are collected from the real-time observation service when this is called.
        /// Use this method, since the constructor is protected.
        /// </summary>
        public static ConfigureElevationCalculationViewModel Create (ElevationCalculationConfig config) => new ConfigureElevationCalculationViewModel (config,
            RealTimeObservationService.Instance.AllDataSourcesOfType<ElevationObservation> ().AsObservableCollection ());

        protected ConfigureElevationCalculationViewModel (ElevationCalculationConfig config,
            ObservableCollection<DataSource<ElevationObservation>> availableDataSources) :
            base (config.Sensors,
                "Elevation",
                availableDataSources,
                () => new ElevationSensorConfig (),
                (c, ds) => new ConfigureElevationSensorViewModel (c, ds)) {
            Config = config;
        }

        public ElevationCalculationConfig Config { get; }
    }
}
