/*
 * Drives a floating bar-chart widget from a BarChartMonitor model. The monitor's settings and
 * source items become one source view model per item, a single bar series, and optional value
 * overlays. OnInitialize subscribes to the monitor's ConfigChanged event and starts the periodic
 * base, and the UpdateData override calls Update on every source view model. Both a configuration
 * edit raising ConfigChanged and LoadState restoring the monitor from XML rebuild the chart
 * through UpdateBarChartsFromModel. SourceViewModels is the shared state: it is kept in step with
 * the monitor's SourceItems and cleaned up when the widget closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.Common.Charts.Behaviors;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Commands;
using ElleVo.Common.Extensions;
using ElleVo.Framework;
using ElleVo.Framework.Services;
using ElleVo.QcWidgets.LocalizedResources;
using ElleVo.QcWidgets.Models;

namespace ElleVo.QcWidgets.ViewModels
{
    [Export(typeof(BarChartWidgetToolViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class BarChartWidgetToolViewModel : DispatchPeriodicTool
    {
        #region Member Variables

        /// <summary>
        /// The model behind the chart. It is created here, handed to the edit dialog, saved and
        /// loaded as XML, and cleaned up when the widget closes.
        /// </summary>
        private readonly BarChartMonitor barChartMonitor;
        private Visibility tableVisibility;
        private RelayCommand configureTimeSeriesMonitorCommand;

        #endregion Member Variables

        #region Constructors

        public BarChartWidgetToolViewModel()
        {
            barChartMonitor = new BarChartMonitor();

            // Reading ConfigureTimeSeriesMonitorCommand here creates the cached command on first
            // access, so the chart's edit action opens the same configuration dialog as the
            // command.
            MultiSeriesViewModel = new MultiSeriesViewModel { AutoColor = false }
                .WithEditCommand(ConfigureTimeSeriesMonitorCommand);

            SourceViewModels = new ObservableCollection<ITimeSeriesObservationSourceViewModel>();
            DisplayName = Strings.BarChart;
        }

        #endregion Constructors

        #region Public Properties

        public ObservableCollection<ITimeSeriesObservationSourceViewModel> SourceViewModels { get; }

        public MultiSeriesViewModel MultiSeriesViewModel { get; set; }

        public override PaneLocation PreferredLocation => PaneLocation.Floating;

        public Visibility TableVisibility
        {
            get => tableVisibility;
            set
            {
                // Skipping equal values avoids a change notification on every rebuild, since
                // UpdateBarChartsFromModel assigns this property each time.
                if (tableVisibility == value) return;

                tableVisibility = value;
                NotifyOfPropertyChange(nameof(TableVisibility));
            }
        }

        #region Commands

        /// <summary>
        /// The command is built on first access and cached in the field, and its can-execute check
        /// returns true, so it is always enabled.
        /// </summary>
        public ICommand ConfigureTimeSeriesMonitorCommand => configureTimeSeriesMonitorCommand
            ?? (configureTimeSeriesMonitorCommand = new RelayCommand(param => ConfigureTimeSeriesMonitor(), param => CanConfigureObservationMonitor()));

        #endregion Commands

        #endregion Public Properties

        #region Private Command Methods

        private void ConfigureTimeSeriesMonitor()
        {
            var viewModel = new EditBarChartViewModel(barChartMonitor, DialogButtons.Ok | DialogButtons.Cancel | DialogButtons.Apply);
            // The dialog is owned by the application's main window, kept out of the taskbar, not
            // resizable and sized to its content. Nothing is read back here, so the chart changes
            // only through the monitor's ConfigChanged event.
            DialogHelper.ShowDialog(viewModel, null, new Dictionary<string, object>
            {
                { "ShowInTaskbar", false },
                { "ResizeMode", ResizeMode.NoResize },
                { "SizeToContent", SizeToContent.WidthAndHeight },
                { "Owner", Application.Current.MainWindow }
            });
        }

        public bool CanConfigureObservationMonitor() => true;

        #endregion Private Command Methods

        protected override void OnInitialize()
        {
            // The handler is attached before periodic updates start, so edits made from then on
            // rebuild the chart.
            barChartMonitor.ConfigChanged += OnTimeSeriesMonitorConfigChanged;

            base.OnInitialize();
            Start(1000);
        }

        private void OnTimeSeriesMonitorConfigChanged(object sender, EventArgs e) => UpdateBarChartsFromModel();

        protected override void OnDeactivate(bool close)
        {
            // Resources are released only on a real close. A deactivation without closing keeps
            // the monitor and the source view models alive.
            if (close)
            {
                barChartMonitor.Cleanup();

                foreach (var viewModel in SourceViewModels)
                {
                    viewModel.Cleanup();
                }
            }

            base.OnDeactivate(close);
        }

        /// <summary>
        /// Rebuilds the whole chart from the monitor: title, table and legend settings first, then
        /// the source view models and their order, then the single bar series and finally the
        /// overlays. The series and overlays come last because they read the synced collection.
        /// </summary>
        private void UpdateBarChartsFromModel()
        {
            DisplayName = barChartMonitor.Title;
            TableVisibility = barChartMonitor.ShowTable ? Visibility.Visible : Visibility.Collapsed;

            MultiSeriesViewModel.ShowLegend = barChartMonitor.ShowLegend;
            MultiSeriesViewModel.SetDockEdgeByName(barChartMonitor.LegendEdge.ToString());
            MultiSeriesViewModel.ForegroundBrush = new SolidColorBrush(barChartMonitor.TextColor);

            // ToList materialises the join so SourceViewModels can be changed inside the loop. A
            // monitor item with no view model gets a new, initialized one, a view model with no
            // monitor item is cleaned up and removed, and matched pairs stay as they are. For
            // example, view models A and B with items B and C keep B, add C and drop A.
            foreach (var tuple in SourceViewModels.FullOuterJoin(barChartMonitor.SourceItems, (i, o) => i.ObservationSource == o).ToList())
            {
                if (tuple.Item1 == null)
                {
                    var viewModel = tuple.Item2.CreateViewModel();
                    // The buffer duration is set before Initialize, so the new view model starts
                    // with the monitor's value.
                    viewModel.BufferDuration = barChartMonitor.BufferDuration;
                    viewModel.Initialize();
                    SourceViewModels.Add(viewModel);
                }
                else if (tuple.Item2 == null)
                {
                    tuple.Item1.Cleanup();
                    SourceViewModels.Remove(tuple.Item1);
                }
            }

            // The indicator order is stored in the monitor's SourceItems configuration.  We
            // need the order of the view models to match that order.

            var sortedSourceViewModels = SourceViewModels.SortBy(barChartMonitor.SourceItems, i => i.ObservationSource).ToList();

            // The collection is cleared and refilled only when the order differs, so bound views
            // are not reset on every rebuild.
            if (!SourceViewModels.SequenceEqual(sortedSourceViewModels))
            {
                SourceViewModels.Clear();

                foreach (var viewModel in sortedSourceViewModels)
                {
                    SourceViewModels.Add(viewModel);
                }
            }

            // The old series is cleared first so repeated rebuilds do not stack series.
            MultiSeriesViewModel.ClearSeries();

            // Only sources whose ObservationSource.Plot is set become bars, each bar's height
            // being NumericValue and its label DisplayName. The Y axis title comes from the first
            // source view model, whether plotted or not, and is null when there are none.
            var series = new SeriesViewModel
            {
                Source = SourceViewModels.Where(s => s.ObservationSource.Plot).ToList(),
                SeriesType = SeriesType.BarSeries,
                Foreground = new SolidColorBrush(barChartMonitor.TextColor),
                FontWeight = barChartMonitor.FontWeight,
                FontSize = barChartMonitor.FontSize,
                SeriesVisibility = Visibility.Visible,
                YMaximumValue = barChartMonitor.MaximumValue,
                YMinimumValue = barChartMonitor.MinimumValue,
                YPath = nameof(IObservationViewModel.NumericValue),
                XPath = nameof(IObservationViewModel.DisplayName),
                YAxisTitle = SourceViewModels?.FirstOrDefault()?.FormatYAxisTitle()
            };
            MultiSeriesViewModel.AddSeries(series);

            // Overlays are cleared on every rebuild and re-added only when a series exists and the
            // monitor has overlays. Overlays with Plot off are skipped.
            MultiSeriesViewModel.ValueOverlaySource.Clear();

            // Use whatever Y axis title we set above for any overlays we plot

            if (MultiSeriesViewModel.SeriesSource.Any() && barChartMonitor.ValueOverlays.Any())
            {
                var yAxisTitle = MultiSeriesViewModel.SeriesSource.First().YAxisTitle;

                foreach (var config in barChartMonitor.ValueOverlays.Where(i => i.Plot))
                {
                    MultiSeriesViewModel.ValueOverlaySource.Add(new ValueOverlayViewModel
                    {
                        AxisTitle = yAxisTitle,
                        Value = config.Value,
                        Brush = new SolidColorBrush(config.Color),
                        Thickness = config.Thickness,
                        Opacity = config.Opacity,
                        Visibility = config.Plot ? Visibility.Visible : Visibility.Collapsed
                    });
                }

            }
        }

        /// <summary>
        /// The chart reads each source's NumericValue through the series built above, so refreshing
        /// the source view models is enough to move the bars.
        /// </summary>
        protected override void UpdateData()
        {
            foreach (var viewModel in SourceViewModels)
            {
                viewModel.Update();
            }
        }

        /// <summary>
        /// The monitor's XML is nested under a child named Widget, which is the same child name
        /// LoadState reads, so the two must stay in step.
        /// </summary>
        public override XElement SaveState(XName name)
        {
            return new XElement(name,
                barChartMonitor.ToXElement("Widget")
            );
        }

        public override void LoadState(XElement state)
        {
            if (state is null) return;

            // Initialize runs after the XML is read so the monitor starts from the loaded
            // settings. The chart is then rebuilt directly rather than waiting for ConfigChanged.
            barChartMonitor.FromXElement(state.Element("Widget"));
            barChartMonitor.Initialize();
            UpdateBarChartsFromModel();
        }
    }
}
