/*
 * Builds the editor for the linear velocity sensor list of a calculation config. Create asks
 * RealTimeObservationService for every LinearVelocityObservation data source and wraps them in one
 * observable collection. The base class builds a view model over each entry of config.Sensors,
 * each holding that same collection.
 */
using System.Collections.ObjectModel;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.ViewModels;

public class ConfigureLinearVelocityCalculationViewModel : ConfigureSensorsViewModel<LinearVelocitySensorConfig, LinearVelocityObservation, ConfigureLinearVelocitySensorViewModel>
{
    public static ConfigureLinearVelocityCalculationViewModel Create(LinearVelocityCalculationConfig config)
    {
        ObservableCollection<DataSource<LinearVelocityObservation>> availableDataSources =
            RealTimeObservationService.Instance.AllDataSourcesOfType<LinearVelocityObservation>().AsObservableCollection();

        return new ConfigureLinearVelocityCalculationViewModel(config, availableDataSources);
    }

    protected ConfigureLinearVelocityCalculationViewModel(LinearVelocityCalculationConfig config,
        ObservableCollection<DataSource<LinearVelocityObservation>> availableDataSources)
        : base(config.Sensors, "Linear Velocity", availableDataSources, () => new LinearVelocitySensorConfig(), (c, ds) => new ConfigureLinearVelocitySensorViewModel(c, ds))
    {
        Config = config;
    }

    /// <summary>
    /// Holds the whole calculation config; the base works on its Sensors list alone.
    /// </summary>
    public LinearVelocityCalculationConfig Config { get; }
}
