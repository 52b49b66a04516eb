/*
 * Hosts a floating time-series chart tool whose configuration lives in a TimeSeriesMonitor.
 * Loading saved state or a ConfigChanged from the monitor leads to UpdateFromModel. That method
 * reconciles one source view model per monitor source item, orders them like the monitor, rebuilds
 * the chart series and value overlays, and copies display settings. OnInitialize calls
 * Start(1000), UpdateData asks every source view model to refresh, and closing the tool cleans up
 * the monitor and each source view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.QcWidgets.LocalizedResources;
using ElleVo.QcWidgets.Models;

namespace ElleVo.QcWidgets.ViewModels
{
    /// <summary>
    /// The NonShared creation policy makes MEF create a separate instance for each import, so each
    /// tool gets its own monitor and series.
    /// </summary>
    [Export(typeof(ScalarWidgetToolViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class ScalarWidgetToolViewModel : DispatchPeriodicTool
    {
        private readonly TimeSeriesMonitor timeSeriesMonitor;

        private Visibility tableVisibility;
        private RelayCommand configureTimeSeriesMonitorCommand;

        public ScalarWidgetToolViewModel()
        {
            timeSeriesMonitor = new TimeSeriesMonitor();
            // AutoColor is off, so series keep the brushes set by their source view models; the
            // edit command attached here is created by its property getter during construction.
            MultiSeriesViewModel = new MultiSeriesViewModel
            {
                AutoColor = false
            }.WithEditCommand(ConfigureTimeSeriesMonitorCommand);
            SourceViewModels = new System.Collections.ObjectModel.ObservableCollection<ITimeSeriesObservationSourceViewModel>();

            DisplayName = Strings.TimeSeries;
        }

        public System.Collections.ObjectModel.ObservableCollection<ITimeSeriesObservationSourceViewModel> SourceViewModels { get; }

        public MultiSeriesViewModel MultiSeriesViewModel { get; set; }

        public override PaneLocation PreferredLocation => PaneLocation.Floating;

        public Visibility TableVisibility { get => tableVisibility;
            set
            {
                if (tableVisibility == value)
                    return;
                tableVisibility = value;
                NotifyOfPropertyChange(nameof(TableVisibility));
            }
        }

        /// <summary>
        /// Created on first access and cached; it can always execute.
        /// </summary>
        public ICommand ConfigureTimeSeriesMonitorCommand => configureTimeSeriesMonitorCommand ?? (configureTimeSeriesMonitorCommand = new RelayCommand(param=>ConfigureTimeSeriesMonitor(),
            param=>CanConfigureObservationMonitor()));

        private void ConfigureTimeSeriesMonitor()
        {
            // The dialog edits this tool's own TimeSeriesMonitor in place and is owned by the main
            // window, non-resizable and sized to its content.
            DialogHelper.ShowDialog(new EditTimeSeriesViewModel(timeSeriesMonitor, DialogButtons.Cancel | DialogButtons.OK), null,
                new Dictionary<string, object>
                {
                    {"ShowInTaskbar", false},
                    {"ResizeMode", ResizeMode.NoResize},
                    {"SizeToContent", SizeToContent.WidthAndHeight},
                    {"Owner", Application.Current.MainWindow}
                });
        }

        public bool CanConfigureObservationMonitor()
        {
            return true;
        }

        protected override void OnInitialize()
        {
            timeSeriesMonitor.ConfigChanged += OnTimeSeriesMonitorConfigChanged;
            base.OnInitialize();
            
            Start(1000);
        }

        private void OnTimeSeriesMonitorConfigChanged(object sender, EventArgs e)
        {
            UpdateFromModel();
        }

        protected override void OnDeactivate(bool close)
        {
            // Only a closing deactivation tears down the monitor and the source view models; a
            // deactivation that leaves the tool open keeps their subscriptions.
            if (close)
            {
                timeSeriesMonitor.Cleanup();

                foreach (var viewModel in SourceViewModels)
                {
                    viewModel.Cleanup();
                }
            }
            base.OnDeactivate(close);
            
        }

        private void UpdateFromModel()
        {
            DisplayName = timeSeriesMonitor.Title;
            TableVisibility = timeSeriesMonitor.ShowTable ? Visibility.Visible : Visibility.Collapsed;

            MultiSeriesViewModel.ShowLegend = timeSeriesMonitor.ShowLegend;
            MultiSeriesViewModel.SetDockEdgeByName(timeSeriesMonitor.LegendEdge.ToString());
            MultiSeriesViewModel.ForegroundBrush = new SolidColorBrush(timeSeriesMonitor.TextColor);
            
            
            // Pairs existing view models with monitor source items by ObservationSource. A source
            // with no view model gets a new one, which receives the buffer duration and update
            // interval and is initialized before it is added. A view model whose source is gone is
            // cleaned up and removed, and matched pairs stay as they are. ToList snapshots the
            // pairs before SourceViewModels is changed inside the loop.
            foreach (var item in SourceViewModels.FullOuterJoin(timeSeriesMonitor.SourceItems, (i, o) => i.ObservationSource == o)
                .ToList())
            {
                if (item.Item1 == null)
                {

                    var newViewModel = item.Item2.CreateViewModel();

                    newViewModel.BufferDuration = timeSeriesMonitor.BufferDuration;
                    newViewModel.UpdateInterval = timeSeriesMonitor.UpdateInterval;
                    newViewModel.Initialize();
                    SourceViewModels.Add(newViewModel);
                }
                else if (item.Item2 == null)
                {
                    item.Item1.Cleanup();
                    SourceViewModels.Remove(item.Item1);
                }
            }

            // For example, with view models for B and D and monitor items A, B, C, the loop leaves
            // B followed by the new A and C. Sorting by monitor order gives A, B, C, which
            // differs, so the collection is cleared and refilled in that order; an unchanged order
            // skips the refill.
            var orderedModels = SourceViewModels.SortBy(timeSeriesMonitor.SourceItems, i => i.ObservationSource)
                    .ToList();
            if (!SourceViewModels.SequenceEqual(orderedModels))
            {
                SourceViewModels.Clear();
                foreach (var item in orderedModels)
                {
                    SourceViewModels.Add(item);
                }
            }

            // The series list is rebuilt from scratch on each call, and only sources with Plot set
            // are added, though display settings still go to every source view model.
            MultiSeriesViewModel.ClearSeries();
            foreach (var item in SourceViewModels)
            {
                item.UpdateInterval = timeSeriesMonitor.UpdateInterval;
                item.BufferDuration = timeSeriesMonitor.BufferDuration;
                item.SeriesViewModel.Foreground = new SolidColorBrush(timeSeriesMonitor.TextColor);
                item.SeriesViewModel.FontSize = timeSeriesMonitor.FontSize;
                item.SeriesViewModel.FontWeight = timeSeriesMonitor.FontWeight;

                if (item.ObservationSource.Plot)
                    MultiSeriesViewModel.AddSeries(item.SeriesViewModel);
            }

            // Overlays are rebuilt only when at least one series is plotted and the monitor
            // defines overlays; each plotted overlay takes the first series' Y axis title as its
            // axis.
            MultiSeriesViewModel.ValueOverlaySource.Clear();

            if (MultiSeriesViewModel.SeriesSource.Any() && timeSeriesMonitor.ValueOverlays.Any())
            {
                var yAxisTitle = MultiSeriesViewModel.SeriesSource.First().YAxisTitle;
                foreach (var item in timeSeriesMonitor.ValueOverlays.Where(i=>i.Plot))
                {
                    MultiSeriesViewModel.ValueOverlaySource.Add(new ValueOverlayViewModel()
                    {
                        AxisTitle = yAxisTitle,
                        Value = item.Value,
                        Brush = new SolidColorBrush(item.Color),
                        Thickness =  item.Thickness,
                        Opacity = item.Opacity,
                        Visibility = item.Plot ? Visibility.Visible : Visibility.Collapsed
                    });
                }
            }
        }

        protected override void UpdateData()
        {
            foreach (var item in SourceViewModels)
            {
                item.Update();
            }
        }

        /// <summary>
        /// The monitor's XML is nested as a "Widget" child under the caller's element name, which
        /// is the same child that LoadState reads back.
        /// </summary>
        public override XElement SaveState(XName name)
        {
            return new XElement(name, timeSeriesMonitor.ToXElement("Widget") );
        }

        public override void LoadState(XElement state)
        {
            // A null state leaves the current monitor unchanged. Otherwise the monitor is read and
            // initialized, and only then is it used to rebuild the view.
            if (state == null)
                return;
            timeSeriesMonitor.FromXElement(state.Element("Widget"));
            timeSeriesMonitor.Initialize();
            UpdateFromModel();
        }
    }
}
