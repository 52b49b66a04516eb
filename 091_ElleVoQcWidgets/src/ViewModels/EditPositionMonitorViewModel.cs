/*
 * Edits a position monitor's configuration as a dialog screen. The constructor pulls the monitor's
 * current config, refills editable source and overlay collections from it, and builds a separate
 * working config around them. Scalar properties read and write that working config and raise
 * change notifications, while commands add, remove and reorder sources. HasChanges compares the
 * working config with the config last read from the monitor. SaveChanges pushes the working config
 * to the monitor and rereads it, while RevertChanges only rereads, which discards edits.
 */
namespace ElleVo.QcWidgets.ViewModels {
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Windows.Input;

  using Caliburn.Micro;

  using Common.Charts.Behaviors;
  using Common.Commands;
  using Common.Units;
  using Common.ViewModel;

  using Framework;

  using Models;

  using NavViewCore.Observations;


  internal class EditPositionMonitorViewModel : SaveableScreen {
    private readonly PositionMonitor positionMonitor;
    /// <summary>
    /// Config as last read from the monitor. It is the baseline for HasChanges and is replaced on
    /// every UpdateFromModel.
    /// </summary>
    private PositionMonitorConfig    modelConfig;
    /// <summary>
    /// Working copy that the bound properties edit. It is rebuilt on every UpdateFromModel, so
    /// edits that were not saved are lost on revert or after a save.
    /// </summary>
    private PositionMonitorConfig    localConfig;

    public EditPositionMonitorViewModel( PositionMonitor positionMonitor, DialogButtons dialogButtons = DialogButtons.OkCancel ) : base( dialogButtons ) {
      this.positionMonitor = positionMonitor;
      // The collections are created once here. UpdateFromModel refills them with Reset instead of
      // replacing them, so the get-only properties, the ValueOverlaysViewModel and any bindings
      // keep using the same instances.
      Sources              = new AddRangeObservableCollection<SourceConfigItem<Geographic2DObservation>>();
      ValueOverlays        = new AddRangeObservableCollection<ValueOverlayConfig>();
      ValueOverlaysViewModel = new ValueOverlaysViewModel( ValueOverlays );
      // Static property that is reassigned on each construction with a new ObservableCollection
      // holding the elements of Geographic2DObservationSource.LengthUnitOptions.
      LengthUnitOptions    = new ObservableCollection<LengthUnit>( Geographic2DObservationSource.LengthUnitOptions );
      DisplayName          = "Config Position Monitor";
      // Must come last, because it needs positionMonitor and both collections set above.
      UpdateFromModel();
    }

    public IEnumerable<DataSource>                                     AvailableDataSources {
      get {
        // A None entry is offered first. OfType then filters the service's sources so that only
        // those of type DataSource<Geographic2DObservation> follow.
        yield return DataSource<Geographic2DObservation>.None;
        foreach ( var i in RealTimeObservationService.Instance.AllDataSources.OfType<DataSource<Geographic2DObservation>>() ) {
          yield return i;
        }
      }
    }
    public AddRangeObservableCollection<SourceConfigItem<Geographic2DObservation>> Sources { get; }
    public AddRangeObservableCollection<ValueOverlayConfig>                        ValueOverlays { get; }
    public ValueOverlaysViewModel                                                  ValueOverlaysViewModel { get; }

    public string Title {
      get => localConfig.Title;
      set {
        // An unchanged value returns early so that no change notification is raised. The other
        // scalar setters of this class use the same pattern.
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
        localConfig.BufferDuration = value;
        NotifyOfPropertyChange( nameof( BufferDuration ) );
      }
    }

    public static ObservableCollection<LengthUnit> LengthUnitOptions { get; private set; }

    public LengthUnit LengthUnit {
      get => localConfig.LengthUnit;
      set {
        if ( localConfig.LengthUnit == value ) return;
        localConfig.LengthUnit = value;
        NotifyOfPropertyChange( nameof( LengthUnit ) );
      }
    }

    public static IEnumerable<Tuple<SeriesType, String>> SeriesTypes => Geographic2DObservationSource.SeriesTypes;


    public SeriesType SeriesType {
      get => localConfig.SeriesType;
      set {
        if ( localConfig.SeriesType == value ) return;
        localConfig.SeriesType = value;
        NotifyOfPropertyChange( nameof( SeriesType ) );
      }
    }

    private RelayCommand addObservationCommand;

    /// <summary>
    /// Created lazily on first access and cached. A parameter that is not a
    /// DataSource&lt;Geographic2DObservation&gt; becomes null through the as cast, which disables
    /// the command.
    /// </summary>
    public ICommand AddObservationCommand => addObservationCommand ?? ( addObservationCommand = new RelayCommand( param => AddObservation( param as DataSource<Geographic2DObservation> ),
                                                                                                                  param => CanAddObservation( param as DataSource<Geographic2DObservation> ) ) );

    void AddObservation( DataSource<Geographic2DObservation> item ) {
      // Repeats the condition because Execute can be invoked without a preceding CanExecute check.
      if ( !CanAddObservation( item ) ) return;
      // New items are plotted by default and take the source's FullName as their display name.
      Sources.Add( new SourceConfigItem<Geographic2DObservation>( item, item.FullName ) { Plot = true } );
    }

    bool CanAddObservation( DataSource<Geographic2DObservation> item ) {
      if ( item == null ) return false;
      // A source may appear only once: the candidate is compared with == against each existing
      // item's DataSource.
      return Sources.FirstOrDefault( i => i.DataSource == item ) == null;
    }

    private RelayCommand removeObservationCommand;

    public ICommand RemoveObservationCommand => 
      removeObservationCommand ?? ( removeObservationCommand = new RelayCommand( param => RemoveObservation( param as SourceConfigItem<Geographic2DObservation> ),
                                                                                 param => CanRemoveObservation( param as SourceConfigItem<Geographic2DObservation> ) ) );

    protected void RemoveObservation( SourceConfigItem<Geographic2DObservation> item ) {
      Sources.Remove( item );
    }

    protected bool CanRemoveObservation( SourceConfigItem<Geographic2DObservation> item ) {
      return item != null;
    }

    private RelayCommand moveUpCommand;

    public ICommand MoveUpCommand => moveUpCommand ?? (moveUpCommand = new RelayCommand(param => MoveUp(param as SourceConfigItem<Geographic2DObservation>),
                                                                      param => CanMoveUp(param as SourceConfigItem<Geographic2DObservation>)));

    protected void MoveUp( SourceConfigItem<Geographic2DObservation> item ) {
      if ( item == null ) return;
      var index = Sources.IndexOf( item );
      // Worked example: with three items, the item at index 2 moves to index 1. An item at index
      // 0, or one not in the list (index -1), stays where it is.
      if (index > 0) Sources.Move( index, index - 1 );
    }

    protected bool CanMoveUp( SourceConfigItem<Geographic2DObservation> item ) {
      // IndexOf gives -1 for an item that is not in Sources, so such an item still counts as
      // movable up, and MoveUp then changes nothing.
      return item != null && Sources.IndexOf(item) != 0;
    }


    private RelayCommand moveDownCommand;

    public ICommand MoveDownCommand => moveDownCommand ?? (moveDownCommand = new RelayCommand(param => MoveDown(param as SourceConfigItem<Geographic2DObservation>),
                                                                            param => CanMoveDown(param as SourceConfigItem<Geographic2DObservation>)));

    protected void MoveDown(SourceConfigItem<Geographic2DObservation> item) {
      if (item == null) return;
      var index = Sources.IndexOf(item);
      // For the last item the index equals Count - 1, so no move happens.
      if (index < Sources.Count - 1) Sources.Move(index, index + 1);
    }

    protected bool CanMoveDown(SourceConfigItem<Geographic2DObservation> item) {
      return item != null && Sources.Last() != item;
    }

    private void UpdateFromModel() {
      modelConfig = positionMonitor.GetConfig();
      // The collections are refilled with new item objects built from the model config's sources
      // and overlays. The working config is then built around these same collection instances,
      // with its scalar settings copied from modelConfig.
      Sources.Reset( modelConfig.MonitoredSources.Select( i => new SourceConfigItem<Geographic2DObservation>( i ) ) );
      ValueOverlays.Reset( modelConfig.ValueOverlays.Select( i => new ValueOverlayConfig(i) ));
      localConfig = new PositionMonitorConfig( Sources, ValueOverlays ) {
                                               Title      = modelConfig.Title,
                                               ShowLegend = modelConfig.ShowLegend,
                                               ShowTable  = modelConfig.ShowTable,
                                               BufferDuration     = modelConfig.BufferDuration,
                                               LengthUnit = modelConfig.LengthUnit,
                                               SeriesType = modelConfig.SeriesType
                                             };
    }

    public override bool HasChanges() {
      // Relies on PositionMonitorConfig.Equals to compare the working copy with the baseline. A
      // true result means the dialog holds unsaved edits.
      return !localConfig.Equals( modelConfig );
    }

    public override void SaveChanges() {
      positionMonitor.SetConfig( localConfig );
      // Rereading after SetConfig makes the saved state the new baseline for HasChanges.
      UpdateFromModel();
    }

    public override void RevertChanges() {
      UpdateFromModel();
    }

  }

}
