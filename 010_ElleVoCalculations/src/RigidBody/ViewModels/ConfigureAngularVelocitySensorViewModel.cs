/*
 * Sets the angular velocity title on the generic single-sensor editor. The configuration object
 * and the list of selectable data sources go to the base class unchanged.
 */
using System.Collections.ObjectModel;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.ViewModels {
    public class ConfigureAngularVelocitySensorViewModel : ConfigureSensorViewModel<AngularVelocitySensorConfig, AngularVelocityObservation> {
        public ConfigureAngularVelocitySensorViewModel (AngularVelocitySensorConfig config,
            ObservableCollection<DataSource<AngularVelocityObservation>> availableDataSources) :
            base (config, availableDataSources) {
            DisplayName = "Angular Velocity";
        }
    }
}
