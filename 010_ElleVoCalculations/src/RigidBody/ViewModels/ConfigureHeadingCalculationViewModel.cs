/*
 * Builds the editor for the heading sensor list of a calculation config. Create collects every
 * HeadingObservation data source from RealTimeObservationService into one observable collection
 * for the constructor. The base class builds a sensor view model over each entry of config.Sensors
 * and shares that collection with all of them.
 */
using System.Collections.ObjectModel;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.ViewModels;

public class ConfigureHeadingCalculationViewModel : ConfigureSensorsViewModel<HeadingSensorConfig, HeadingObservation, ConfigureHeadingSensorViewModel>
{
    public static ConfigureHeadingCalculationViewModel Create(HeadingCalculationConfig config)
    {
        ObservableCollection<DataSource<HeadingObservation>> availableDataSources =
            RealTimeObservationService.Instance.AllDataSourcesOfType<HeadingObservation>().AsObservableCollection();

        return new ConfigureHeadingCalculationViewModel(config, availableDataSources);
    }

    protected ConfigureHeadingCalculationViewModel(HeadingCalculationConfig config,
        ObservableCollection<DataSource<HeadingObservation>> availableDataSources)
        : base(config.Sensors, "Heading", availableDataSources, () => new HeadingSensorConfig(), (c, ds) => new ConfigureHeadingSensorViewModel(c, ds))
    {
        Config = config;
    }

    /// <summary>
    /// Keeps the full heading calculation config; the base only sees its Sensors list.
    /// </summary>
    public HeadingCalculationConfig Config { get; }
}
