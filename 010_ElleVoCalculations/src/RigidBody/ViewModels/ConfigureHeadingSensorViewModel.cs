/*
 * Wraps one heading sensor config for editing, with only the shared sensor base behaviour and a
 * fixed title.
 */
using System.Collections.ObjectModel;
using Caliburn.Micro;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.ViewModels;

public class ConfigureHeadingSensorViewModel : ConfigureSensorViewModel<HeadingSensorConfig, HeadingObservation>
{
    /// <summary>
    /// Receives the same data-source collection that the owning heading list hands to every sensor.
    /// </summary>
    public ConfigureHeadingSensorViewModel(HeadingSensorConfig config,
        ObservableCollection<DataSource<HeadingObservation>> availableDataSources)
        : base(config, availableDataSources)
    {
        DisplayName = "Heading";
    }
}
