/*
 * Edits a time series monitor's configuration as a dialog screen through a read-edit-save cycle.
 * UpdateFromModel reads the monitor's config into a baseline, refills the editable source and
 * overlay collections, and builds a working config around them. Bound properties write into the
 * working config, some of them clamping their input, and commands add, remove and reorder sources.
 * SaveChanges writes the working config to the monitor and rereads it, RevertChanges only rereads,
 * and HasChanges compares the working copy with the baseline. UpdateFromModel is virtual and runs
 * from the constructor.
 */
namespace ElleVo.QcWidgets.ViewModels {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows;
  using System.Windows.Input;
  using System.Windows.Media;

  using Caliburn.Micro;

  using Common.Commands;
  using Common.Helpers;
  using Common.ViewModel;

  using Framework;

  using Models;

  using NavViewCore.Observations;


  internal class EditTimeSeriesViewModel : SaveableScreen  {
    protected readonly TimeSeriesMonitor   timeSeriesMonitor;
    /// <summary>
    /// Baseline as last read from the monitor. It is protected so that an override of
    /// UpdateFromModel can assign it together with the working copy.
    /// </summary>
    protected TimeSeriesMonitorConfig modelConfig;
    protected TimeSeriesMonitorConfig localConfig;

    public EditTimeSeriesViewModel( TimeSeriesMonitor timeSeriesMonitor, DialogButtons dialogButtons = DialogButtons.OkCancel ) : base( dialogButtons ) {
      this.timeSeriesMonitor = timeSeriesMonitor;
      // Created once. UpdateFromModel refills these collections with Reset rather than replacing
      // them, so the ValueOverlaysViewModel keeps the same overlay collection.
      Sources            = new AddRangeObservableCollection<TimeSeriesSourceConfigItem>();
      ValueOverlays      = new AddRangeObservableCollection<ValueOverlayConfig>();
      ValueOverlaysViewModel = new ValueOverlaysViewModel( ValueOverlays );
      DisplayName        = "Config Time Series Monitor";
      // Calls the virtual UpdateFromModel. An override runs before the derived class's own
      // constructor body, so it cannot rely on fields that body sets.
      UpdateFromModel();
    }

    public IEnumerable<DataSource>                       AvailableDataSources {
      get {
        // The None entry is typed as DataSource<Geographic2DObservation>. The sources after it are
        // not filtered by type, so every data source of the service is listed.
        yield return DataSource<Geographic2DObservation>.None;
        foreach ( var i in RealTimeObservationService.Instance.AllDataSources ) {
          yield return i;
        }
      }
    }

    public AddRangeObservableCollection<TimeSeriesSourceConfigItem> Sources { get; }
    public AddRangeObservableCollection<ValueOverlayConfig>         ValueOverlays { get; }
    public ValueOverlaysViewModel                                   ValueOverlaysViewModel { get; }

    public string Title {
      get => localConfig.Title;
      set {
        // An unchanged value returns early so that no change notification is raised. FontSize,
        // FontWeight, TextColor, LegendEdge and UpdateInterval below skip this check and notify on
        // every set.
        if ( localConfig.Title == value ) return;
        localConfig.Title = value;
        NotifyOfPropertyChange( nameof( Title ) );
      }
    }

    public bool ShowLegend {
      get => localConfig.ShowLegend;
      set {
        if ( localConfig.ShowLegend == value ) return;
        localConfig.ShowLegend = value;
        NotifyOfPropertyChange( nameof( ShowLegend ) );
      }
    }

    public double FontSize {
      get => localConfig.FontSize;
      set {
        // The value passes through Clamp with a lower bound of 2.0 and double.MaxValue as the
        // upper bound before it is stored.
        localConfig.FontSize = value.Clamp(2.0, double.MaxValue);
        NotifyOfPropertyChange(nameof(FontSize));
      }
    }

    public FontWeight FontWeight {
      get => localConfig.FontWeight; 
      set {
        localConfig.FontWeight = value;
        NotifyOfPropertyChange(nameof(FontWeight));
      }
    }

    public static IEnumerable<Tuple<FontWeight,String>> FontWeightOptions {
      get {
        // Pairs each WPF FontWeights value with its name for display. Several names denote the
        // same weight, for example Normal and Regular, or DemiBold and SemiBold.
        yield return Tuple.Create(FontWeights.Black,nameof(FontWeights.Black));
        yield return Tuple.Create(FontWeights.Bold,nameof(FontWeights.Bold));
        yield return Tuple.Create(FontWeights.DemiBold,nameof(FontWeights.DemiBold));
        yield return Tuple.Create(FontWeights.ExtraBlack,nameof(FontWeights.ExtraBlack));
        yield return Tuple.Create(FontWeights.ExtraBold,nameof(FontWeights.ExtraBold));
        yield return Tuple.Create(FontWeights.ExtraLight,nameof(FontWeights.ExtraLight));
        yield return Tuple.Create(FontWeights.Heavy,nameof(FontWeights.Heavy));
        yield return Tuple.Create(FontWeights.Light,nameof(FontWeights.Light));
        yield return Tuple.Create(FontWeights.Medium,nameof(FontWeights.Medium));
        yield return Tuple.Create(FontWeights.Normal,nameof(FontWeights.Normal));
        yield return Tuple.Create(FontWeights.Regular,nameof(FontWeights.Regular));
        yield return Tuple.Create(FontWeights.SemiBold,nameof(FontWeights.SemiBold));
        yield return Tuple.Create(FontWeights.Thin,nameof(FontWeights.Thin));
        yield return Tuple.Create(FontWeights.UltraBlack,nameof(FontWeights.UltraBlack));
        yield return Tuple.Create(FontWeights.UltraBold,nameof(FontWeights.UltraBold));
        yield return Tuple.Create(FontWeights.UltraLight,nameof(FontWeights.UltraLight));
      }
    }

    public Color TextColor {
      get => localConfig.TextColor;
      set {
        localConfig.TextColor = value;
        NotifyOfPropertyChange(nameof(TextColor));
      }
    }

    /// <summary>
    /// Lists every DockEdge value and is recomputed from the enum on each read.
    /// </summary>
    public IEnumerable<DockEdge> AvailableEdges => Enum.GetValues( typeof( DockEdge ) ).Cast<DockEdge>();

    public DockEdge LegendEdge {
      get => localConfig.LegendEdge; 
      set {
        localConfig.LegendEdge = value;
        NotifyOfPropertyChange(nameof(LegendEdge));
      }
    }

    public bool ShowTable {
      get => localConfig.ShowTable;
      set {
        if ( localConfig.ShowTable == value ) return;
        localConfig.ShowTable = value;
        NotifyOfPropertyChange( nameof( ShowTable ) );
      }
    }

    public TimeSpan BufferDuration {
      get => localConfig.BufferDuration;
      set {
        if ( localConfig.BufferDuration == value ) return;
        // The early return compares the raw input. An out-of-range value is therefore still
        // stored, limited by Clamp to the range between QcObservationMonitor.MinBufferDuration and
        // MaxBufferDuration, and it triggers a notification.
        localConfig.BufferDuration = value.Clamp(QcObservationMonitor.MinBufferDuration, QcObservationMonitor.MaxBufferDuration);
        NotifyOfPropertyChange( nameof( BufferDuration ) );
      }
    }

    public TimeSpan UpdateInterval {
      get => localConfig.UpdateInterval;
      set {
        localConfig.UpdateInterval = value;
        NotifyOfPropertyChange( nameof( UpdateInterval ) );
      }
    }

    private RelayCommand addObservationCommand;

    /// <summary>
    /// Accepts any DataSource, not only geographic ones. A parameter of another type becomes null
    /// through the as cast and disables the command.
    /// </summary>
    public ICommand AddObservationCommand => addObservationCommand ?? ( addObservationCommand = new RelayCommand( param => AddObservation( param as DataSource ),
                                                                                                                  param => CanAddObservation( param as DataSource ) ) );

    void AddObservation( DataSource item ) {
      // Repeats the condition because Execute can be invoked without a preceding CanExecute check.
      if ( !CanAddObservation( item ) ) return;

      // Each item gets a new Guid, which keeps items apart even when the same source is added more
      // than once. New items default to plotting on, thickness 2 and green.
      Sources.Add(new TimeSeriesSourceConfigItem(Guid.NewGuid()) {
                                                                DataSource   = item,
                                                                DisplayName  = item.FullName,
                                                                Plot         = true,
                                                                Thickness    = 2,
                                                                Color        = Colors.Green
                                                              } );
    }

    /// <summary>
    /// Requires a non-null source whose IsSelectable flag is set. It reads no instance state, hence
    /// static.
    /// </summary>
    static bool CanAddObservation( DataSource item ) => item != null && item.IsSelectable;

    private RelayCommand removeObservationCommand;

    public ICommand RemoveObservationCommand =>
      removeObservationCommand ?? ( removeObservationCommand = new RelayCommand( param => RemoveObservation( param as TimeSeriesSourceConfigItem ),
                                                                                 param => CanRemoveObservation( param as TimeSeriesSourceConfigItem ) ) );

    protected void RemoveObservation( TimeSeriesSourceConfigItem item ) => Sources.Remove( item );

    protected bool CanRemoveObservation( TimeSeriesSourceConfigItem item ) => item != null;

    private RelayCommand moveUpCommand;

    public ICommand MoveUpCommand => moveUpCommand ?? (moveUpCommand = new RelayCommand(param => MoveUp(param as TimeSeriesSourceConfigItem),
                                                                      param => CanMoveUp(param as TimeSeriesSourceConfigItem)));

    protected void MoveUp( TimeSeriesSourceConfigItem item ) {
      if ( item == null ) return;
      var index = Sources.IndexOf( item );
      // Worked example: with three items, the item at index 2 moves to index 1. An item at index
      // 0, or one not found (index -1), stays where it is.
      if ( index > 0 ) Sources.Move( index, index - 1 );
    }

    protected bool CanMoveUp( TimeSeriesSourceConfigItem item ) {
      // Any() is checked first. For an item that is not found, IndexOf gives -1, so the command
      // still reports it can move, and MoveUp then changes nothing.
      return Sources.Any() && item != null && Sources.IndexOf( item ) != 0;
    }

    private RelayCommand moveDownCommand;

    public ICommand MoveDownCommand => moveDownCommand ?? (moveDownCommand = new RelayCommand(param => MoveDown(param as TimeSeriesSourceConfigItem),
                                                                            param => CanMoveDown(param as TimeSeriesSourceConfigItem)));

    protected void MoveDown( TimeSeriesSourceConfigItem item ) {
      if ( item == null ) return;
      var index = Sources.IndexOf( item );
      if ( index < Sources.Count - 1 ) Sources.Move( index, index + 1 );
    }

    protected bool CanMoveDown( TimeSeriesSourceConfigItem item ) {
      // Any() guards Last(), which would throw on an empty list. The last item cannot move down,
      // and MoveDown repeats the bound check with index < Count - 1.
      return Sources.Any() && item != null && Sources.Last() != item;
    }

    /// <summary>
    /// Virtual so a derived editor can copy further settings. An override must still assign
    /// modelConfig and localConfig, because HasChanges and every bound property read them.
    /// </summary>
    protected virtual void UpdateFromModel() {
      modelConfig = timeSeriesMonitor.GetConfig();
      Sources.Reset( modelConfig.MonitoredSources.Select( i => new TimeSeriesSourceConfigItem( i ) ) );
      ValueOverlays.Reset(modelConfig.ValueOverlays.Select(i => new ValueOverlayConfig(i)));
      // The working config is built around the same Sources and ValueOverlays instances. Its
      // scalar settings are copied from the baseline through the initializer, which bypasses the
      // property setters and their clamping.
      localConfig = new TimeSeriesMonitorConfig( Sources, ValueOverlays ) {
                                                 Title           = modelConfig.Title,
                                                 ShowLegend      = modelConfig.ShowLegend,
                                                 LegendEdge      = modelConfig.LegendEdge,
                                                 ShowTable       = modelConfig.ShowTable,
                                                 BufferDuration  = modelConfig.BufferDuration,
                                                 FontWeight      = modelConfig.FontWeight,
                                                 FontSize        = modelConfig.FontSize,
                                                 TextColor       = modelConfig.TextColor,
                                                 UpdateInterval  = modelConfig.UpdateInterval
                                               };
    }

    public override bool HasChanges() {
      // Depends on TimeSeriesMonitorConfig.Equals. A false result means the working copy matches
      // the baseline.
      return !localConfig.Equals( modelConfig );
    }

    public override void SaveChanges() {
      timeSeriesMonitor.SetConfig( localConfig );
      // Rereading after SetConfig replaces both configs and refills the collections, so the saved
      // state becomes the new baseline.
      UpdateFromModel();
    }

    public override void RevertChanges() {
      // Discards edits by rebuilding the working copy from a fresh read of the monitor.
      UpdateFromModel();
    }
  }

}
