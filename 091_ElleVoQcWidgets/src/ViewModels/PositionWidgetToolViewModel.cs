/*
 * Hosts a delta-distance chart and one view model per position source, all driven by a
 * PositionMonitor this view model owns. UpdateFromModel, called on ConfigChanged and after
 * LoadState, reconciles SourceViewModels with the monitor's source items, puts them in config
 * order, rebuilds the chart series to match, and recreates the value overlays. UpdateData, the
 * periodic override started with Start(1000), asks each source view model to update. Closing
 * cleans up the monitor and every source view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.QcWidgets.Models;

namespace ElleVo.QcWidgets.ViewModels;

[Export(typeof(PositionWidgetToolViewModel))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class PositionWidgetToolViewModel : DispatchPeriodicTool
{
    private readonly PositionMonitor positionMonitor;
    private Visibility tableVisibility;
    private RelayCommand configurePositionMonitorCommand;

    public PositionWidgetToolViewModel()
    {
        positionMonitor = new PositionMonitor();

        // The chart's edit action is the same cached command that opens the monitor editor.
        MultiSeriesViewModel = new MultiSeriesViewModel
        {
            AutoColor = true,
            Title = FormatChartTitle()
        }.WithEditCommand(ConfigurePositionMonitorCommand);
        SourceViewModels = new ObservableCollection<Geographic2DObservationSourceViewModel>();

        DisplayName = ElleVo.QcWidgets.LocalizedResources.Strings.PositionQcWidget;
    }

    public ObservableCollection<Geographic2DObservationSourceViewModel> SourceViewModels { get; }

    public MultiSeriesViewModel MultiSeriesViewModel { get; set; }

    public override PaneLocation PreferredLocation => PaneLocation.Center;

    public Visibility TableVisibility
    {
        get => tableVisibility;
        set
        {
            if (tableVisibility == value)
            {
                return;
            }

            tableVisibility = value;
            NotifyOfPropertyChange(nameof(TableVisibility));
        }
    }

    #region Commands

    /// <summary>
    /// Created on first read and cached, so the chart and this property share one instance.
    /// </summary>
    public ICommand ConfigurePositionMonitorCommand =>
        configurePositionMonitorCommand ?? (configurePositionMonitorCommand = new RelayCommand(
            param => ConfigurePositionMonitor(),
            param => CanConfigureObservationMonitor()));

    #endregion

    #region Properties

    private void ConfigurePositionMonitor()
    {
        var editViewModel = new EditPositionMonitorViewModel(positionMonitor);

        // The editor is owned by the main window, hidden from the taskbar, not resizable and sized
        // to its content.
        DialogHelper.ShowDialog(editViewModel, null, new Dictionary<string, object>
        {
            { "ShowInTaskbar", false }, { "ResizeMode", ResizeMode.NoResize },
            { "SizeToContent", SizeToContent.WidthAndHeight }, { "Owner", Application.Current.MainWindow }
        });
    }

    public bool CanConfigureObservationMonitor()
    {
        // Always true, so the configure command is always enabled.
        return true;
    }

    #endregion

    private string FormatChartTitle()
    {
        // With a unit whose symbol is m, this reads "Delta Distance (m)".
        return $"Delta Distance ({LengthUnits.GetUnit(positionMonitor.LengthUnit).Symbol})";
    }

    protected override void OnInitialize()
    {
        // Only config changes trigger UpdateFromModel; data refresh comes from UpdateData.
        positionMonitor.ConfigChanged += OnPositionMonitorConfigChanged;
        base.OnInitialize();
        Start(1000);
    }

    private void OnPositionMonitorConfigChanged(object sender, EventArgs e)
    {
        UpdateFromModel();
    }

    protected override void OnDeactivate(bool close)
    {
        if (close)
        {
            // On close, the monitor and each source view model are cleaned up; a plain
            // deactivation keeps them.
            positionMonitor.Cleanup();

            foreach (var viewModel in SourceViewModels)
            {
                viewModel.Cleanup();
            }
        }

        base.OnDeactivate(close);
    }

    private void UpdateFromModel()
    {
        DisplayName = positionMonitor.Title;
        TableVisibility = positionMonitor.ShowTable ? Visibility.Visible : Visibility.Collapsed;
        MultiSeriesViewModel.ShowLegend = positionMonitor.ShowLegend;
        MultiSeriesViewModel.Title = FormatChartTitle();

        // Update the list of child view models.
        foreach (var tuple in SourceViewModels.FullOuterJoin(positionMonitor.SourceItems,
                     (i, o) => i.Geographic2DObservationSource == o).ToList())
        {
            // The join pairs view models and sources with ==, and ToList materializes the pairs
            // before the loop changes SourceViewModels; pairs with both sides present are left
            // alone.
            if (tuple.Item1 == null)
            {
                // Add the source view model.
                var viewModel = new Geographic2DObservationSourceViewModel(tuple.Item2)
                {
                    BufferDuration = positionMonitor.BufferDuration
                };
                // Each new view model gets the current BufferDuration and is initialized before it
                // joins the collection.
                viewModel.Initialize();
                SourceViewModels.Add(viewModel);
            }
            else if (tuple.Item2 == null)
            {
                // Remove the source view model.
                tuple.Item1.Cleanup();
                // Cleanup runs before the view model leaves the collection.
                SourceViewModels.Remove(tuple.Item1);
            }
        }

        var sortedSourceViewModels = SourceViewModels.SortBy(positionMonitor.SourceItems, i => i.Geographic2DObservationSource).ToList();

        // Ensure the view model collection is sorted according to config order.
        if (!SourceViewModels.SequenceEqual(sortedSourceViewModels))
        {
            // The collection is rebuilt only when its order differs from the sorted list, so no
            // change notifications fire when nothing moved.
            SourceViewModels.Clear();
            foreach (var sourceViewModel in sortedSourceViewModels)
            {
                SourceViewModels.Add(sourceViewModel);
            }
        }

        // Rebuild series source list to ensure ordering matches view model collection.
        MultiSeriesViewModel.ClearSeries();
        // Series are cleared and re-added in collection order, and BufferDuration is reapplied to
        // every source, existing ones included, so a changed buffer setting reaches all of them.
        foreach (var sourceViewModel in SourceViewModels)
        {
            sourceViewModel.BufferDuration = positionMonitor.BufferDuration;
            MultiSeriesViewModel.AddSeries(sourceViewModel.SeriesViewModel);
        }

        // Update the value overlays.
        MultiSeriesViewModel.ClearValueOverlays();

        // Overlays take their axis title from the first series, so they are added only when a
        // series exists and the config lists at least one overlay.
        if (MultiSeriesViewModel.SeriesSource.Any() && positionMonitor.ValueOverlays.Any())
        {
            var axisTitle = MultiSeriesViewModel.SeriesSource.First().YAxisTitle;

            foreach (var valueOverlayConfig in positionMonitor.ValueOverlays)
            {
                MultiSeriesViewModel.ValueOverlaySource.Add(new ValueOverlayViewModel
                {
                    AxisTitle = axisTitle,
                    Value = valueOverlayConfig.Value,
                    Brush = new System.Windows.Media.SolidColorBrush(valueOverlayConfig.Color),
                    Thickness = valueOverlayConfig.Thickness,
                    Opacity = valueOverlayConfig.Opacity,
                    Visibility = valueOverlayConfig.Plot ? Visibility.Visible : Visibility.Collapsed
                });
            }
        }
    }

    protected override void UpdateData()
    {
        foreach (var vm in SourceViewModels)
        {
            // Each tick refreshes every source view model; the chart shows these same view models'
            // series.
            vm.Update();
        }
    }

    public override XElement SaveState(XName name)
    {
        // The whole monitor is saved under a Widget child.
        return new XElement(name, 
            positionMonitor.ToXElement("Widget"));
    }

    public override void LoadState(XElement state)
    {
        // A null state leaves the monitor unchanged.
        if (state == null) return;

        positionMonitor.FromXElement(state.Element("Widget"));
    
        // Initialize runs after FromXElement, and UpdateFromModel is then called directly rather
        // than through ConfigChanged.
        positionMonitor.Initialize();
        UpdateFromModel();
    }
}
