/*
 * Wraps one Geographic 2D sensor config for editing and adds an error-propagation switch to what
 * the shared sensor base offers.
 */
using System.Collections.ObjectModel;
using Caliburn.Micro;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.ViewModels;

public class ConfigureGeographic2DSensorViewModel : ConfigureSensorViewModel<Geographic2DSensorConfig, Geographic2DObservation>
{
    public ConfigureGeographic2DSensorViewModel(Geographic2DSensorConfig config,
        ObservableCollection<DataSource<Geographic2DObservation>> availableDataSources)
        : base(config, availableDataSources)
    {
        DisplayName = "Geographic 2D";
    }

    /// <summary>
    /// Reads and writes the config's flag directly; this setter raises no change notification of
    /// its own.
    /// </summary>
    public bool PropagateErrors
    {
        get => Config.PropagateErrors;
        set => Config.PropagateErrors = value;
    }
}
