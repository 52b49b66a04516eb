/*
 * Builds the editor for the Geographic 2D sensor list of a calculation config. Create gathers
 * every Geographic2DObservation data source from RealTimeObservationService into one observable
 * collection. The base class then builds a sensor view model over each entry of config.Sensors and
 * gives every one of them that same collection.
 */
using System.Collections.ObjectModel;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.ViewModels;

public class ConfigureGeographic2DCalculationViewModel : ConfigureSensorsViewModel<Geographic2DSensorConfig, Geographic2DObservation, ConfigureGeographic2DSensorViewModel>
{
    public static ConfigureGeographic2DCalculationViewModel Create(Geographic2DCalculationConfig config)
    {
        ObservableCollection<DataSource<Geographic2DObservation>> availableDataSources =
            RealTimeObservationService.Instance.AllDataSourcesOfType<Geographic2DObservation>().AsObservableCollection();

        return new ConfigureGeographic2DCalculationViewModel(config, availableDataSources);
    }

    protected ConfigureGeographic2DCalculationViewModel(Geographic2DCalculationConfig config,
        ObservableCollection<DataSource<Geographic2DObservation>> availableDataSources)
        : base(config.Sensors, "Geographic 2D", availableDataSources, () => new Geographic2DSensorConfig(), (c, ds) => new ConfigureGeographic2DSensorViewModel(c, ds))
    {
        Config = config;
    }

    /// <summary>
    /// Holds the whole calculation config, while the base only receives its Sensors list.
    /// </summary>
    public Geographic2DCalculationConfig Config { get; }
}
