/*
 * A Caliburn.Micro view model that edits a `WatchObjectConfig` in place. Most setters write
 * straight to `Config` and raise a property-change notice only when the value actually differs.
 * The constructor lists every `Geographic2DObservation` data source and looks up the configured
 * one by its id.
 */
using System;
using Caliburn.Micro;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations;
using ElleVo.WatchRegions.Models;

using ElleVo.Common.Units;
using ElleVo.WatchRegions.Properties;

namespace ElleVo.WatchRegions.ViewModels
{
  internal class WatchObjectConfigViewModel : PropertyChangedBase
  {
    public WatchObjectConfigViewModel(WatchObjectConfig config)
    {
      Config = config;
      AvailableDataSources = new BindableCollection<DataSource<Geographic2DObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<Geographic2DObservation>());
      // The backing field is set directly here, so no change notice or id write-back happens
      // during construction.
      dataSource = RealTimeObservationService.FindDataSource<Geographic2DObservation>(config.DataSourceId);
    }

    public WatchObjectConfig Config { get; }

    public string Name
    {
      get => Config.Name;
      set
      {
        if (Config.Name == value)
          return;
        Config.Name = value;
        NotifyOfPropertyChange();
      }
    }

    public bool IsEnabled
    {
      get => Config.IsEnabled;
      set
      {
        if (Config.IsEnabled == value)
          return;
        Config.IsEnabled = value;
        NotifyOfPropertyChange();
      }
    }

    public BindableCollection<DataSource<Geographic2DObservation>> AvailableDataSources { get; }

    private DataSource dataSource;
    public DataSource DataSource
    {
      get => dataSource;
      set
      {
        if (dataSource == value)
          return;
        dataSource = value;
        // Clearing the selection stores `Guid.Empty` as the configured source.
        Config.DataSourceId = dataSource?.Id ?? Guid.Empty;
        NotifyOfPropertyChange();
      }
    }

    public string MaxAge
    {
      // Shows seconds with one decimal, for example 90 seconds becomes "90.0 s".
      get => $"{Config.MaxAge.TotalSeconds:0.0} s";
      set
      {
        // Text that cannot be parsed is silently ignored and the old value is kept. This setter
        // never raises a change notice.
        try
        {
          Config.MaxAge = value.FromSecondsString();
        }
        catch
        {
        }
      }
    }

    
   
    public Length Radius
    {
      get => Config.Radius;
      set
      {
        if (Config.Radius == value)
          return;
        Config.Radius = value;
        NotifyOfPropertyChange();
      }
    }
  }
}
