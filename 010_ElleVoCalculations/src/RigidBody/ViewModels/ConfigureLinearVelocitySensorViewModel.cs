/*
 * Wraps one linear velocity sensor config for editing, with only the shared sensor base behaviour
 * and a fixed title.
 */
using System.Collections.ObjectModel;
using Caliburn.Micro;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.ViewModels;

public class ConfigureLinearVelocitySensorViewModel : ConfigureSensorViewModel<LinearVelocitySensorConfig, LinearVelocityObservation>
{
    /// <summary>
    /// Receives the same data-source collection that the owning linear velocity list gives to every
    /// sensor.
    /// </summary>
    public ConfigureLinearVelocitySensorViewModel(LinearVelocitySensorConfig config,
        ObservableCollection<DataSource<LinearVelocityObservation>> availableDataSources)
        : base(config, availableDataSources)
    {
        DisplayName = "Linear Velocity";
    }
}
