/*
 * Backs an editor for a Cable Fish configuration. The constructor fills the lists of projected
 * coordinate systems and the lists of real-time data sources for each observation type. It then
 * picks the current selections by matching the codes and ids stored in Config. Each selection
 * property writes its choice back into Config as a code or id and raises a change notification, so
 * Config reflects what the editor shows and the caller can read it afterwards. On initialization
 * Config is replaced by a new CableFishConfig built from the current one, and the coordinate
 * system is reselected against it.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Caliburn.Micro;
using ElleVo.Common.Time;
using ElleVo.Geodetics;
using ElleVo.IO.Rov.CableFish.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Rov.CableFish.ViewModels
{
  internal class CableFishConfigViewModel : Screen
  {
    private IProjectedCrs projectedCRS;
    private DataSource<AngleObservation> headingCableDataSource;
    private DataSource<Geographic2DObservation> usblBeaconDataSource;
    private DataSource<Geographic2DObservation> centerChuteDataSource;
    private DataSource<DistanceObservation> kpDataSource;
    private DataSource<DistanceObservation> dccDataSource;

    public CableFishConfigViewModel(CableFishConfig config)
    {
      Config = config;

      AvailableProjectedCRSs = new BindableCollection<IProjectedCrs>(Geodesy.Instance.ProjectedSystems);

      HeadingCableDataSources = new BindableCollection<DataSource<AngleObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<AngleObservation>());
      UsblBeaconDataSources = new BindableCollection<DataSource<Geographic2DObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<Geographic2DObservation>());
      // Built from the same query as the USBL list but as a separate collection, so each list has
      // its own instance.
      CenterChuteDataSources = new BindableCollection<DataSource<Geographic2DObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<Geographic2DObservation>());
      KpDataSources = new BindableCollection<DataSource<DistanceObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<DistanceObservation>());
      DccDataSources = new BindableCollection<DataSource<DistanceObservation>>(RealTimeObservationService.Instance.AllDataSourcesOfType<DistanceObservation>());

      // No default is substituted here: if no system matches the stored code, the selection stays
      // null.
      projectedCRS = AvailableProjectedCRSs.FirstOrDefault(i => i.CrsCode == Config.Projected2DCrsCode);

      // Unmatched ids fall back to the type's None source rather than null.
      headingCableDataSource = HeadingCableDataSources.FirstOrDefault(i => i.Id == Config.HeadingCableDataSourceId) ?? DataSource<AngleObservation>.None;
      usblBeaconDataSource = UsblBeaconDataSources.FirstOrDefault(i => i.Id == Config.UsblBeaconDataSourceId) ?? DataSource<Geographic2DObservation>.None;
      centerChuteDataSource = CenterChuteDataSources.FirstOrDefault(i => i.Id == Config.CenterChuteDataSourceId) ?? DataSource<Geographic2DObservation>.None;
      kpDataSource = KpDataSources.FirstOrDefault(i => i.Id == Config.KpDataSourceId) ?? DataSource<DistanceObservation>.None;
      dccDataSource = DccDataSources.FirstOrDefault(i => i.Id == Config.DccDataSourceId) ?? DataSource<DistanceObservation>.None;
    }

    public CableFishConfig Config { get; set; }

    public BindableCollection<IProjectedCrs> AvailableProjectedCRSs { get; }
    public IProjectedCrs ProjectedCRS
    {
      get => projectedCRS;
      set
      {
        // A null choice is ignored, so once set the coordinate system cannot be cleared through
        // this property, and Config keeps its previous code.
        if (value is null) { return; }
        projectedCRS = value;
        Config.Projected2DCrsCode = value.CrsCode;
        NotifyOfPropertyChange(nameof(ProjectedCRS));
      }
    }

    protected override void OnInitialize()
    {
      UpdateFromModel();

      base.OnInitialize();
    }

    private void UpdateFromModel()
    {
      // From here on the setters below write to the new object, and the data-source fields
      // resolved in the constructor are not looked up again.
      Config = new CableFishConfig(Config);
      // Going through the setter stores the code in the new Config and notifies. If no system
      // matches, the setter ignores the null and the earlier selection is kept.
      ProjectedCRS = AvailableProjectedCRSs.FirstOrDefault(i => i.CrsCode == Config.Projected2DCrsCode);

      NotifyOfPropertyChange(nameof(UpdateFromModel));
    }

    public string Latency
    {
      get => Config.Latency.ToAgeSecondsString(decimals: 3);
      set
      {
        var timeSpan = value.ParseStringToTimeSpan();
        // Text that does not parse is dropped without touching Config or raising a notification.
        if (timeSpan == null) { return; }
        // Out-of-range input is pulled to the nearest bound, e.g. a value above MaximumLatency is
        // stored as MaximumLatency.
        Config.Latency = Common.Helpers.MathHelpers.Clamp(timeSpan.Value, CableFishConfig.MinimumLatency, CableFishConfig.MaximumLatency);
        NotifyOfPropertyChange(nameof(Latency));
      }
    }

    public BindableCollection<DataSource<AngleObservation>> HeadingCableDataSources { get; }
    public BindableCollection<DataSource<Geographic2DObservation>> UsblBeaconDataSources { get; }
    public BindableCollection<DataSource<Geographic2DObservation>> CenterChuteDataSources { get; }
    public BindableCollection<DataSource<DistanceObservation>> KpDataSources { get; }
    public BindableCollection<DataSource<DistanceObservation>> DccDataSources { get; }

    /// <summary>
    /// Typed as the non-generic DataSource for binding. The as-cast below gives null when the value
    /// is not a DataSource&lt;AngleObservation&gt;; in that case the getter returns null and the
    /// config id becomes Guid.Empty.
    /// </summary>
    public DataSource HeadingCableDataSource
    {
      get => headingCableDataSource;
      set
      {
        if (headingCableDataSource == value) { return; }
        headingCableDataSource = value as DataSource<AngleObservation>;
        Config.HeadingCableDataSourceId = headingCableDataSource?.Id ?? Guid.Empty;
        NotifyOfPropertyChange(nameof(HeadingCableDataSource));
      }
    }
    public DataSource UsblBeaconDataSource
    {
      get => usblBeaconDataSource;
      set
      {
        if (usblBeaconDataSource == value) { return; }
        usblBeaconDataSource = value as DataSource<Geographic2DObservation>;
        Config.UsblBeaconDataSourceId = usblBeaconDataSource?.Id ?? Guid.Empty;
        NotifyOfPropertyChange(nameof(UsblBeaconDataSource));
      }
    }
    public DataSource CenterChuteDataSource
    {
      get => centerChuteDataSource;
      set
      {
        if (centerChuteDataSource == value) { return; }
        centerChuteDataSource = value as DataSource<Geographic2DObservation>;
        Config.CenterChuteDataSourceId = centerChuteDataSource?.Id ?? Guid.Empty;
        NotifyOfPropertyChange(nameof(CenterChuteDataSource));
      }
    }
    public DataSource KpDataSource
    {
      get => kpDataSource;
      set
      {
        if (kpDataSource == value) { return; }
        kpDataSource = value as DataSource<DistanceObservation>;
        Config.KpDataSourceId = kpDataSource?.Id ?? Guid.Empty;
        NotifyOfPropertyChange(nameof(KpDataSource));
      }
    }
    public DataSource DccDataSource
    {
      get => dccDataSource;
      set
      {
        if (dccDataSource == value) { return; }
        dccDataSource = value as DataSource<DistanceObservation>;
        Config.DccDataSourceId = dccDataSource?.Id ?? Guid.Empty;
        NotifyOfPropertyChange(nameof(DccDataSource));
      }
    }
  }
}
