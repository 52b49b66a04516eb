/*
 * Builds the editor for the pitch and roll sensor list of a calculation config. Create gathers
 * every PitchRollObservation data source from RealTimeObservationService into one observable
 * collection. The base class wraps each entry of config.Sensors in a sensor view model that shares
 * that collection.
 */
using System.Collections.ObjectModel;
using ElleVo.Calculations.RigidBody.Models;
using ElleVo.Common.Commands;
using ElleVo.Common.Helpers;
using ElleVo.Framework;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.ViewModels;

public class ConfigurePitchRollCalculationViewModel : ConfigureSensorsViewModel<PitchRollSensorConfig, PitchRollObservation, ConfigurePitchRollSensorViewModel>
{
    public static ConfigurePitchRollCalculationViewModel Create(PitchRollCalculationConfig config)
    {
        ObservableCollection<DataSource<PitchRollObservation>> availableDataSources =
            RealTimeObservationService.Instance.AllDataSourcesOfType<PitchRollObservation>().AsObservableCollection();

        return new ConfigurePitchRollCalculationViewModel(config, availableDataSources);
    }

    protected ConfigurePitchRollCalculationViewModel(PitchRollCalculationConfig config,
        ObservableCollection<DataSource<PitchRollObservation>> availableDataSources)
        : base(config.Sensors, "Pitch Roll", availableDataSources, () => new PitchRollSensorConfig(), (c, ds) => new ConfigurePitchRollSensorViewModel(c, ds))
    {
        Config = config;
    }

    /// <summary>
    /// Keeps the full calculation config; the base only receives its Sensors list.
    /// </summary>
    public PitchRollCalculationConfig Config { get; }
}
