/*
 * Caliburn.Micro screen titled "Track Made Good" that edits a TrackMadeGoodConfig. It offers
 * filter options copied from TrackMadeGoodConfig.FilterOptions and passes the filter type and
 * length straight through to the config.
 */
namespace ElleVo.Calculations.RigidBody.ViewModels;

using System;
using Caliburn.Micro;
using Models;

public class ConfigureTrackMadeGoodCalculationViewModel : Screen
{
    public ConfigureTrackMadeGoodCalculationViewModel(TrackMadeGoodConfig config)
    {
        Config = config;
        DisplayName = "Track Made Good";

        FilterOptions = new BindableCollection<Tuple<TrackMadeGoodFilterType, string>>(TrackMadeGoodConfig.FilterOptions);
    }

    public TrackMadeGoodConfig Config { get; }
    public IObservableCollection<Tuple<TrackMadeGoodFilterType, string>>  FilterOptions { get;  }
    /// <summary>
    /// Both setters write to Config without an equality check or a change notification.
    /// </summary>
    public TrackMadeGoodFilterType FilterType
    {
        get => Config.FilterType;
        set => Config.FilterType = value;
    }

    public int FilterLength
    {
        get => Config.FilterLength;
        set => Config.FilterLength = value;
    }
}
