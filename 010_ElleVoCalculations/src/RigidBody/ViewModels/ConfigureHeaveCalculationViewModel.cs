/*
 * Builds the editor for the heave sensor list of a calculation config. Create gathers all
 * HeaveObservation data sources from RealTimeObservationService into one observable collection.
 * The base class turns each entry of config.Sensors into a sensor view model that shares that
 * collection.
 */
using System.Collections.ObjectModel;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.ViewModels;

public class ConfigureHeaveCalculationViewModel : ConfigureSensorsViewModel<HeaveSensorConfig, HeaveObservation, ConfigureHeaveSensorViewModel>
{
    public static ConfigureHeaveCalculationViewModel Create(HeaveCalculationConfig config)
    {
        ObservableCollection<DataSource<HeaveObservation>> availableDataSources =
            RealTimeObservationService.Instance.AllDataSourcesOfType<HeaveObservation>().AsObservableCollection();

        return new ConfigureHeaveCalculationViewModel(config, availableDataSources);
    }

    protected ConfigureHeaveCalculationViewModel(HeaveCalculationConfig config,
        ObservableCollection<DataSource<HeaveObservation>> availableDataSources)
        : base(config.Sensors, "Heave", availableDataSources, () => new HeaveSensorConfig(), (c, ds) => new ConfigureHeaveSensorViewModel(c, ds))
    {
        Config = config;
    }

    public HeaveCalculationConfig Config { get; }
}
