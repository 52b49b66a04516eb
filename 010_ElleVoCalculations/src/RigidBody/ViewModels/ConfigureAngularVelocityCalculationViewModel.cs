/*
 * Builds the angular velocity configuration screen on the generic multi-sensor base. The base
 * receives the calculation's sensor list, a title, the available data sources, a factory for a
 * blank sensor config and a factory that wraps a sensor config and the sources in a per-sensor
 * view model.
 */
using System.Collections.ObjectModel;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.ViewModels {
    public class ConfigureAngularVelocityCalculationViewModel : ConfigureSensorsViewModel<AngularVelocitySensorConfig, AngularVelocityObservation, ConfigureAngularVelocitySensorViewModel> {
        /// <summary>
        /// The data sources come from the real-time observation service when this runs. The
        /// constructor is protected, so outside callers go through this method.
        /// </summary>
        public static ConfigureAngularVelocityCalculationViewModel Create (AngularVelocityCalculationConfig config) => new ConfigureAngularVelocityCalculationViewModel (config,
            RealTimeObservationService.Instance.AllDataSourcesOfType<AngularVelocityObservation> ().AsObservableCollection ());

        protected ConfigureAngularVelocityCalculationViewModel (AngularVelocityCalculationConfig config,
            ObservableCollection<DataSource<AngularVelocityObservation>> availableDataSources) :
            base (config.Sensors,
                "Angular Velocity",
                availableDataSources,
                () => new AngularVelocitySensorConfig (),
                (c, ds) => new ConfigureAngularVelocitySensorViewModel (c, ds)) {
            Config = config;
        }

        public AngularVelocityCalculationConfig Config { get; }
    }
}
