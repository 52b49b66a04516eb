/*
 * Wraps one pitch and roll sensor config for editing, with only the shared sensor base behaviour
 * and a fixed title.
 */
using System.Collections.ObjectModel;
using Caliburn.Micro;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.ViewModels;

public class ConfigurePitchRollSensorViewModel : ConfigureSensorViewModel<PitchRollSensorConfig, PitchRollObservation>
{
    /// <summary>
    /// Receives the same data-source collection that the owning pitch and roll list gives to every
    /// sensor.
    /// </summary>
    public ConfigurePitchRollSensorViewModel(PitchRollSensorConfig config,
        ObservableCollection<DataSource<PitchRollObservation>> availableDataSources)
        : base(config, availableDataSources)
    {
        DisplayName = "Pitch Roll";
    }
}
