/*
 * Wraps one heave sensor config for editing, with only the shared sensor base behaviour and a
 * fixed title.
 */
using System.Collections.ObjectModel;
using Caliburn.Micro;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.ViewModels;
public class ConfigureHeaveSensorViewModel : ConfigureSensorViewModel<HeaveSensorConfig, HeaveObservation>
{
    /// <summary>
    /// Receives the same data-source collection that the owning heave list passes to every sensor.
    /// </summary>
    public ConfigureHeaveSensorViewModel(HeaveSensorConfig config,
        ObservableCollection<DataSource<HeaveObservation>> availableDataSources)
        : base(config, availableDataSources)
    {
        DisplayName = "Heave";
    }
}
