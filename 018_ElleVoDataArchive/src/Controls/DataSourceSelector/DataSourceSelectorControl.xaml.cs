/*
 * Shows a timeline with a zoombar over the view model's sessions, next to a list of bars that
 * follows the data source tree, with one bar for each tree node currently shown. SelectedStart and
 * SelectedEnd are bound two-way to the view model. Their changes are turned into the zoombar's
 * fractional range, and zoombar changes are turned back into them. The UpdatingZoom and
 * UpdatingScale flags stop the two directions from setting each other off. Setup and Teardown
 * attach and detach the view model on load, on data context change and at dispatcher shutdown. Bar
 * building first inserts DataSourceBarControl placeholders in tree order, then replaces each with
 * a TimePeriodBarControl filled from time periods cached per resolution; every rebuild, expand and
 * collapse cancels the running token and then takes _updateSemaphore.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using ElleVo.Common.Extensions;
using ElleVo.DataArchive.ViewModels;
using Infragistics.Controls;
using Infragistics.Controls.Timelines;
using tasklibrary = System.Threading.Tasks;

namespace ElleVo.DataArchive.Controls.DataSourceSelector
{
    /// <summary>
    /// Interaction logic for DataSourceSelectorControl.xaml
    /// </summary>
    public partial class DataSourceSelectorControl : UserControl
    {
        // Dependency Properties
        public static readonly DependencyProperty SelectedStartProperty = DependencyProperty.Register("SelectedStart", typeof(DateTime), typeof(DataSourceSelectorControl), new PropertyMetadata(OnSelectedStartUpdated));
        /// <summary>
        /// SelectedStart, registered above, and SelectedEnd both have change callbacks that map the
        /// selection onto the zoombar. The properties below have no callbacks and are only set by
        /// this class.
        /// </summary>
        public static readonly DependencyProperty SelectedEndProperty = DependencyProperty.Register("SelectedEnd", typeof(DateTime), typeof(DataSourceSelectorControl), new PropertyMetadata(OnSelectedEndUpdated));
        /// <summary>
        /// RangeStart and RangeEnd hold the zoombar range as fractions of the axis span. They are
        /// copied from Zoombar.Range whenever that range is recomputed or reset.
        /// </summary>
        public static readonly DependencyProperty RangeStartProperty = DependencyProperty.Register("RangeStart", typeof(double), typeof(DataSourceSelectorControl));
        public static readonly DependencyProperty RangeEndProperty = DependencyProperty.Register("RangeEnd", typeof(double), typeof(DataSourceSelectorControl));
        /// <summary>
        /// DisplayStart and DisplayEnd hold the axis's actual minimum and maximum, relabelled as
        /// UTC. FillInBarData binds every time-period bar to these two, so the bars follow the
        /// displayed span.
        /// </summary>
        public static readonly DependencyProperty DisplayStartProperty = DependencyProperty.Register("DisplayStart", typeof(DateTime), typeof(DataSourceSelectorControl));
        public static readonly DependencyProperty DisplayEndProperty = DependencyProperty.Register("DisplayEnd", typeof(DateTime), typeof(DataSourceSelectorControl));
        /// <summary>
        /// Set true on the dispatcher once UpdateBars holds the update semaphore, and false when it
        /// releases it.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register("IsBusy", typeof(bool), typeof(DataSourceSelectorControl));

        // Constants
        private const double BarHeight = 19;

        // Member attributes
        private DataSourceSelectorViewModel _viewModel;
        /// <summary>
        /// Produces the token for the current bar pass. UpdateBars replaces it on each pass and
        /// CancelAsync cancels it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private readonly Dispatcher _dispatcher;
        /// <summary>
        /// Periods per data source id for the current resolution. It always refers to one of the
        /// dictionaries stored in _cachedZoomLevels, and OnZoomed switches it when the resolution
        /// changes.
        /// </summary>
        private Dictionary<Guid, List<TimePeriod>> _cachedData;
        /// <summary>
        /// Lets only one of UpdateBars, tree expand or tree collapse modify BarList at a time.
        /// </summary>
        private readonly SemaphoreSlim _updateSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Serialises calls to Cancel on the current token source.
        /// </summary>
        private readonly SemaphoreSlim _cancelSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Period caches keyed by minimum resolution. Zooming back to a resolution that was seen
        /// before reuses data already fetched. Teardown clears this map.
        /// </summary>
        private readonly Dictionary<TimeSpan, Dictionary<Guid, List<TimePeriod>>> _cachedZoomLevels = new Dictionary<TimeSpan, Dictionary<Guid, List<TimePeriod>>>();

        // Public properties
        public DateTime SelectedStart
        {
            get => (DateTime)GetValue(SelectedStartProperty);
            set => SetValue(SelectedStartProperty, value);
        }

        public DateTime SelectedEnd
        {
            get => (DateTime)GetValue(SelectedEndProperty);
            set => SetValue(SelectedEndProperty, value);
        }

        public double RangeStart
        {
            get => (double)GetValue(RangeStartProperty);
            set => SetValue(RangeStartProperty, value);
        }

        public double RangeEnd
        {
            get => (double)GetValue(RangeEndProperty);
            set => SetValue(RangeEndProperty, value);
        }

        public DateTime DisplayStart
        {
            get => (DateTime)GetValue(DisplayStartProperty);
            set => SetValue(DisplayStartProperty, value);
        }

        public DateTime DisplayEnd
        {
            get => (DateTime)GetValue(DisplayEndProperty);
            set => SetValue(DisplayEndProperty, value);
        }

        public bool IsBusy
        {
            get => (bool) GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        // Constructors
        public DataSourceSelectorControl()
        {
            InitializeComponent();

            // OnTimelineLoaded seeds the axis limits from the selection and subscribes to zoombar
            // changes, which needs the timeline's axis and zoombar to exist.
            Timeline.Loaded += OnTimelineLoaded;
            Timeline.Unloaded += OnTimelineUnloaded;
            // Background bar work reaches the UI thread through this dispatcher with
            // InvokeIfRequired. Application shutdown also runs Teardown.
            _dispatcher = Application.Current.Dispatcher;
            _dispatcher.ShutdownStarted += OnShutdownStarted;
        }

        // Public methods
        public bool UpdatingZoom { get; private set; }

        /// <summary>
        /// UpdatingScale is true while a selection change is pushed into the zoombar. UpdatingZoom
        /// is true while a zoombar or display change is pushed into the selection. Every handler
        /// that sees either flag set returns at once, which breaks the feedback loop between them.
        /// </summary>
        public bool UpdatingScale { get; private set; }

        /// <summary>
        /// Exposes the zoombar range directly, as fractions of the axis span.
        /// </summary>
        public Range SelectedRange
        {
            get => Timeline.Zoombar.Range;
            set => Timeline.Zoombar.Range = value;
        }

        // Private methods
        private static void OnSelectedStartUpdated(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Turns a new SelectedStart into zoombar fractions. It clamps the selection to the
            // axis, then divides the offset and width by the axis span in ticks. Example: axis
            // 00:00–10:00 and selection 02:00–07:00 give Minimum 2h/10h = 0.2 and Maximum
            // (2h+5h)/10h = 0.7.
            if (!(sender is DataSourceSelectorControl control))
            {
                return;
            }

            // Returns when UpdateZoom or a display update is already writing the selection, so
            // that write is not pushed back into the zoombar.
            if (control.UpdatingZoom || control.UpdatingScale)
            {
                return;
            }

            if (!(control.Timeline.Axis is DateTimeAxis axis))
            {
                return;
            }

            // Raised before the zoombar is touched, so any zoom event this raises is ignored by
            // UpdateZoom instead of rewriting SelectedStart.
            control.UpdatingScale = true;

            var newValue = (DateTime)e.NewValue;
            var selectedEnd = control.SelectedEnd;

            // Clamp selected start/end to visible range
            if (newValue < axis.ActualMinimum)
            {
                // A start before the axis gives an offset of 0 instead of a negative fraction.
                newValue = axis.ActualMinimum;
            }
            if (selectedEnd > axis.ActualMaximum)
            {
                selectedEnd = axis.ActualMaximum;
            }

            // Tick counts are converted to double so the divisions below give fractions and not
            // integers.
            double selectedWidth = (selectedEnd - newValue).Ticks;
            double selectedStartOffset = ((newValue - axis.ActualMinimum).Ticks);
            double visibleWidth = (axis.ActualMaximum - axis.ActualMinimum).Ticks;

            // A zero or inverted axis span cannot be divided by. The flag is cleared before
            // returning so that later changes are not blocked.
            if (visibleWidth <= 0)
            {
                control.UpdatingScale = false;
                return;
            }

            if (control.Timeline.Zoombar != null)
            {
                control.Timeline.Zoombar.Range.Minimum = selectedStartOffset / visibleWidth;
                control.Timeline.Zoombar.Range.Maximum = (selectedStartOffset + selectedWidth) / visibleWidth;
                // RangeStart and RangeEnd are read back from the zoombar, so they hold whatever
                // values the zoombar kept.
                control.RangeStart = control.Timeline.Zoombar.Range.Minimum;
                control.RangeEnd = control.Timeline.Zoombar.Range.Maximum;
            }

            // Reads the named DateTimeAxis element, not the local axis. SpecifyKind only relabels
            // the value as UTC and does not convert it.
            control.DisplayStart = DateTime.SpecifyKind(control.DateTimeAxis.ActualMinimum, DateTimeKind.Utc);
            control.DisplayEnd = DateTime.SpecifyKind(control.DateTimeAxis.ActualMaximum, DateTimeKind.Utc);

            control.UpdatingScale = false;
        }

        private static void OnSelectedEndUpdated(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Same mapping as OnSelectedStartUpdated, driven by the new end together with the
            // current SelectedStart.
            if (!(sender is DataSourceSelectorControl control))
            {
                return;
            }

            if (control.UpdatingZoom || control.UpdatingScale)
            {
                return;
            }

            if (!(control.Timeline.Axis is DateTimeAxis axis))
            {
                return;
            }

            control.UpdatingScale = true;

            var newValue = (DateTime)e.NewValue;
            var selectedStart = control.SelectedStart;
            var selectedEnd = newValue;

            // Clamp selected start/end to visible range
            if (selectedStart < axis.ActualMinimum)
            {
                selectedStart = axis.ActualMinimum;
            }
            if (selectedEnd > axis.ActualMaximum)
            {
                selectedEnd = axis.ActualMaximum;
            }

            double selectedWidth = (selectedEnd - selectedStart).Ticks;
            double selectedStartOffset = ((selectedStart - axis.ActualMinimum).Ticks);
            double visibleWidth = (axis.ActualMaximum - axis.ActualMinimum).Ticks;

            // Skips the division when the axis span is zero.
            if (Math.Abs(visibleWidth) < double.Epsilon)
            {
                control.UpdatingScale = false;
                return;
            }

            if (control.Timeline.Zoombar != null)
            {
                control.Timeline.Zoombar.Range.Minimum = selectedStartOffset / visibleWidth;
                control.Timeline.Zoombar.Range.Maximum = (selectedStartOffset + selectedWidth) / visibleWidth;
                control.RangeStart = control.Timeline.Zoombar.Range.Minimum;
                control.RangeEnd = control.Timeline.Zoombar.Range.Maximum;
            }

            control.DisplayStart = DateTime.SpecifyKind(control.DateTimeAxis.ActualMinimum, DateTimeKind.Utc);
            control.DisplayEnd = DateTime.SpecifyKind(control.DateTimeAxis.ActualMaximum, DateTimeKind.Utc);

            control.UpdatingScale = false;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Setup only runs here if a view model has already arrived through DataContext.
            // Otherwise OnDataContextChanged runs it later.
            if (_viewModel != null)
            {
                var sw = new System.Diagnostics.Stopwatch();
                sw.Start();

                Setup();

                sw.Stop();
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Detaches from the view model and cancels pending bar work when the control is
            // unloaded.
            Teardown();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The old view model is detached before the new one is stored.
            Teardown();

            // A data context that is not a DataSourceSelectorViewModel leaves _viewModel null, so
            // Setup does nothing.
            _viewModel = e.NewValue as DataSourceSelectorViewModel;

            // Before load, OnLoaded performs Setup instead.
            if (IsLoaded)
            {
                Setup();
            }
        }

        private void OnShutdownStarted(object sender, EventArgs e)
        {
            Teardown();
        }

        /// <summary>
        /// Cancels bar work, drops every cached zoom level and the timeline series, then removes
        /// the selection bindings and event handlers from the current view model.
        /// </summary>
        private async void Teardown()
        {
            await CancelAsync();

            // The cached periods belong to the view model being detached.
            _cachedZoomLevels.Clear();
            Timeline.Series.Clear();

            if (_viewModel != null)
            {
                // These bindings are made in Setup. Clearing them stops the view model from
                // receiving this control's selection changes.
                BindingOperations.ClearBinding(this, SelectedStartProperty);
                BindingOperations.ClearBinding(this, SelectedEndProperty);

                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
                _viewModel.Zoomed -= OnZoomed;
            }
        }

        /// <summary>
        /// Subscribes to the view model and plots each session as a DateTimeEntry in a new series.
        /// It applies the view model's display bounds to the axis and opens an empty cache for the
        /// current resolution. It then rebuilds the bars from scratch in the background and finally
        /// binds the selection two-way.
        /// </summary>
        private void Setup()
        {
            if (!IsLoaded || _viewModel == null)
            {
                return;
            }

            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            _viewModel.Zoomed += OnZoomed;

            var series = new DateTimeSeries();

            var earliestTimePeriod = DateTime.MaxValue;
            var latestTimePeriod = DateTime.MinValue;

            foreach (var tp in _viewModel.Sessions)
            {
                var e = new DateTimeEntry { Time = tp.Start, Duration = tp.Duration };
                series.Entries.Add(e);

                if (e.Time < earliestTimePeriod)
                {
                    earliestTimePeriod = e.Time;
                }
                if (e.EndTime > latestTimePeriod)
                {
                    latestTimePeriod = e.EndTime;
                }
            }

            Timeline.Series.Add(series);

            // Sets the axis to the view model's display bounds and resets the zoombar to 0..1.
            UpdateDisplayStart();
            UpdateDisplayEnd();

            _cachedData = new Dictionary<Guid, List<TimePeriod>>();
            // The starting resolution gets its own empty cache, which FillInBarData fills for each
            // data source.
            _cachedZoomLevels.Add(CalculateMinimumResolution(), _cachedData);

            // With BarList empty, DoUpdateBarsAsync rebuilds placeholders from the tree before
            // filling them.
            BarList.Items.Clear();

            // Not awaited; the work runs on the thread pool.
            UpdateBarsAsync();

            // Set up two-way bindings
            {
                // These bindings are set after the axis is configured. When the bound values
                // arrive, the SelectedStart and SelectedEnd callbacks map them against the new
                // axis bounds.
                var b = new Binding("SelectedStart")
                {
                    Source = _viewModel,
                    Mode = BindingMode.TwoWay
                };
                SetBinding(SelectedStartProperty, b);
            }

            {
                var b = new Binding("SelectedEnd")
                {
                    Source = _viewModel,
                    Mode = BindingMode.TwoWay
                };
                SetBinding(SelectedEndProperty, b);
            }
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the display bounds are forwarded; other property names fall through the switch.
            switch (e.PropertyName)
            {
                case nameof(DataSourceSelectorViewModel.DisplayStart):
                    UpdateDisplayStart();
                    break;

                case nameof(DataSourceSelectorViewModel.DisplayEnd):
                    UpdateDisplayEnd();
                    break;
            }
        }

        /// <summary>
        /// Cancels the running pass, then points _cachedData at the cache for the new resolution,
        /// creating it if it is new. It then clears and rebuilds all bars.
        /// </summary>
        private async void OnZoomed(object sender, EventArgs e)
        {
            // Cancel any tasks in progress
            await CancelAsync();

            var minResolution = CalculateMinimumResolution();
            // Locks on the current dictionary, which is the same object FillInBarData locks while
            // reading or adding entries.
            lock (_cachedData)
            {
                if (_cachedZoomLevels.ContainsKey(minResolution))
                {
                    _cachedData = _cachedZoomLevels[minResolution];
                }
                else
                {
                    _cachedData = new Dictionary<Guid, List<TimePeriod>>();
                    _cachedZoomLevels.Add(minResolution, _cachedData);
                }
            }

            // Clearing the list forces a full placeholder rebuild, so every bar is read from the
            // new resolution's cache or fetched again.
            BarList.Items.Clear();

            UpdateBarsAsync();
        }

        private void UpdateDisplayStart()
        {
            // Returns when a selection or zoom update is already running, so a display change
            // cannot re-enter one.
            if (UpdatingZoom || UpdatingScale)
            {
                return;
            }

            // While this flag is set, the zoombar change below is ignored by UpdateZoom and by the
            // selection callbacks.
            UpdatingZoom = true;

            // The new minimum comes from the view model, and the zoombar minimum is reset to 0 so
            // the selection starts at the left edge.
            DateTimeAxis.Minimum = _viewModel.DisplayStart;
            RangeStart = 0;

            if (Timeline.Zoombar != null)
            {
                Timeline.Zoombar.Range.Minimum = 0;
            }

            // The axis may adjust the value it was given, so ActualMinimum is read back instead of
            // reusing the view model's value.
            DisplayStart = DateTime.SpecifyKind(DateTimeAxis.ActualMinimum, DateTimeKind.Utc);

            UpdatingZoom = false;
        }

        private void UpdateDisplayEnd()
        {
            if (UpdatingZoom || UpdatingScale)
            {
                return;
            }

            UpdatingZoom = true;

            // Mirrors UpdateDisplayStart: the view model's end becomes the axis maximum and the
            // zoombar maximum becomes 1.
            DateTimeAxis.Maximum = _viewModel.DisplayEnd;
            RangeEnd = 1;

            if (Timeline.Zoombar != null)
            {
                Timeline.Zoombar.Range.Maximum = 1;
            }

            DisplayEnd = DateTime.SpecifyKind(DateTimeAxis.ActualMaximum, DateTimeKind.Utc);

            UpdatingZoom = false;
        }

        private async tasklibrary.Task CancelAsync()
        {
            // Cancels the current pass if there is one. It does not wait for that pass to stop;
            // callers wait on _updateSemaphore for that.
            await _cancelSemaphore.WaitAsync();

            try
            {
                // Cancel any tasks in progress
                _cancellationTokenSource?.Cancel();

            }
            finally
            {
                _cancelSemaphore.Release();
            }
        }

        private async void OnTreeViewItemExpanded(object sender, RoutedEventArgs e)
        {
            // The running fill is cancelled first so that it releases the semaphore soon.
            await CancelAsync();

            await _updateSemaphore.WaitAsync();

            try
            {
                // Only proceed if this is a tree view item

                if (!(e.OriginalSource is TreeViewItem expandedItem))
                {
                    return;
                }

                if (!(expandedItem.DataContext is TimePeriodDataSourceTreeViewModel expandedItemVm))
                {
                    return;
                }

                // The first sub-item should be immediately after the parent
                var dataSourceIndex = GetDataSourceIndex(expandedItemVm.DataSource.DataSourceId);
                // -1 when the parent has no placeholder bar, for example before the list is built;
                // nothing is inserted then.
                if (dataSourceIndex < 0)
                {
                    return;
                }

                // Children go right after the parent. idx advances by the number of bars each
                // child's subtree inserted, which keeps siblings in tree order. Example: parent at
                // 3, and a first child that is expanded with two children, insert bars at 4–6; the
                // next sibling then goes to 7.
                var idx = dataSourceIndex + 1;
                for (var i = 0; i < expandedItemVm.Children.Count(); i++)
                {
                    TimePeriodDataSourceTreeViewModel vm = null;
                    _dispatcher.InvokeIfRequired(() =>
                    {
                        vm = expandedItem.Items[i] as TimePeriodDataSourceTreeViewModel;
                    });

                    // Items that are not tree view models are skipped.
                    if (vm == null || !(sender is ItemsControl))
                    {
                        continue;
                    }

                    // NOTE: _may_ return null if sub-item is not yet generated
                    var subItem = expandedItem.ItemContainerGenerator.ContainerFromItem(vm) as ItemsControl;

                    // If sub-item is not yet generated, then sleep to give it a chance
                    var retries = 0;
                    // Polls for the container up to 10 times at 50 ms, about half a second, and
                    // then skips that child.
                    while (subItem == null && retries < 10)
                    {
                        await tasklibrary.Task.Delay(50);
                        subItem = expandedItem.ItemContainerGenerator.ContainerFromItem(vm) as ItemsControl;
                        retries++;
                    }

                    if (subItem == null)
                    {
                        continue;
                    }

                    // Asynchronously add the sub-item and any of its sub-items
                    var numBarsInserted = await AddBarsRecursivelyAsync(idx, vm, subItem);

                    idx += numBarsInserted;
                }
            }
            finally
            {
                _updateSemaphore.Release();
            }

            // Runs after the release, because UpdateBars waits on the same semaphore before
            // filling the new placeholders.
            UpdateBarsAsync();
        }

        public int GetDataSourceIndex(Guid dataSourceId)
        {
            // idx counts every item, not only DataSourceBarControls, so the result matches
            // positions in BarList. The first match is returned, or -1 if there is none.
            var idx = 0;
            foreach (var i in BarList.Items)
            {
                if (!(i is DataSourceBarControl dataSourceBarControl))
                {
                    idx++;
                    continue;
                }

                if (dataSourceBarControl.DataSourceId == dataSourceId)
                {
                    return idx;
                }
                idx++;
            }

            return -1;
        }

        private async void OnTreeViewItemCollapsed(object sender, RoutedEventArgs e)
        {
            // Removes the bars of every descendant of the collapsed item, but not the item's own
            // bar, then refills.
            await CancelAsync();

            await _updateSemaphore.WaitAsync();

            try
            {
                // Only proceed if this is a tree view item
                if (!(e.OriginalSource is TreeViewItem item))
                {
                    return;
                }

                // Runs under the update semaphore so that removals cannot interleave with
                // insertions or a fill.
                await RemoveBarsRecursively(item);
            }
            finally
            {
                _updateSemaphore.Release();
            }

            UpdateBarsAsync();
        }

        private async tasklibrary.Task RemoveBarsRecursively(TreeViewItem item)
        {
            // Depth first: a child's descendants are removed before the child itself. Bars are
            // found by data source id, so the order of removal does not depend on positions in
            // BarList.
            for (var i = 0; i < item.Items.Count; ++i)
            {
                var treeViewItem = item.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem;

                // If sub-item is not yet generated, then sleep to give it a chance
                var retries = 0;
                // Same polling as on expand: 10 tries of 50 ms each.
                while (treeViewItem == null && retries < 10)
                {
                    await System.Threading.Tasks.Task.Delay(50);
                    treeViewItem = item.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem;
                    retries++;
                }

                if (treeViewItem == null)
                {
                    // A missing container or a non-view-model data context ends the whole removal
                    // for this item, not only for the current child.
                    return;
                }

                await RemoveBarsRecursively(treeViewItem);

                if (!(treeViewItem.DataContext is TimePeriodDataSourceTreeViewModel vm))
                {
                    return;
                }

                var idx = GetDataSourceIndex(vm.DataSource.DataSourceId);
                if (idx >= 0)
                {
                    BarList.Items.RemoveAt(idx);
                }
            }
        }

        private void UpdateBarsAsync()
        {
            // Returns at once. Overlapping calls are ordered by the cancel step and the semaphore
            // in UpdateBars.
            tasklibrary.Task.Run(async () =>
            {
                await UpdateBars();
            });
        }

        private async tasklibrary.Task UpdateBars()
        {
            // Cancels the previous pass, then waits for that pass to release the semaphore before
            // starting a new one with a fresh token.
            await CancelAsync();

            await _updateSemaphore.WaitAsync();

            try
            {
                // This runs on the thread pool, so IsBusy is set through the dispatcher.
                _dispatcher.InvokeIfRequired(() =>
                {
                    IsBusy = true;
                });

                // A new source for each pass, so the cancelled state of an earlier pass does not
                // affect this one.
                _cancellationTokenSource = new CancellationTokenSource();
                await DoUpdateBarsAsync(_cancellationTokenSource.Token);
            }
            finally
            {
                _updateSemaphore.Release();

                _dispatcher.InvokeIfRequired(() =>
                {
                    IsBusy = false;
                });
            }
        }

        private async tasklibrary.Task DoUpdateBarsAsync(CancellationToken cancellationToken)
        {
            // If we already have bars, then don't empty them and re-add them again
            // just fill in "time period placeholders" with the correct time data
            var barCount = 0;
            var treeItems = new List<object>();
            // BarList and the top-level tree items are copied on the UI thread, and the loop works
            // on that copy.
            _dispatcher.InvokeIfRequired(() =>
            {
                barCount = BarList.Items.Count;
                treeItems = DataSourceTree.Items.Cast<object>().ToList();
            });

            // Placeholders are only built when the list is empty. Otherwise the bars already
            // present are just refilled below.
            if (barCount == 0)
            {
                var index = 0;

                foreach (var item in treeItems)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    // If the tree item is a data source view model
                    if (!(item is TimePeriodDataSourceTreeViewModel vm))
                    {
                        continue;
                    }

                    // Get the tree view item
                    ItemsControl treeItem = null;
                    _dispatcher.InvokeIfRequired(() =>
                    {
                        // The container may not be generated yet. In that case
                        // AddBarsRecursivelyAsync gets null and adds nothing for this item.
                        treeItem = DataSourceTree.ItemContainerGenerator.ContainerFromItem(vm) as ItemsControl;
                    });

                    // Recursively add any enabled sub-items
                    var numBarsAdded = await AddBarsRecursivelyAsync(index, vm, treeItem);

                    // Later top-level items are inserted after every bar added for this item's
                    // subtree.
                    index += numBarsAdded;

                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                }
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            await FillInBarData(cancellationToken);
        }

        private async tasklibrary.Task FillInBarData(CancellationToken cancellationToken)
        {
            // Computed once, so every fetch in this pass uses the same resolution.
            var minimumResolution = CalculateMinimumResolution();

            var timePeriodPlaceholders = new Dictionary<int, TimePeriodDataSourceTreeViewModel>();
            var bars = new List<object>();
            _dispatcher.InvokeIfRequired(() =>
            {
                bars = BarList.Items.Cast<object>().ToList();
            });
            // First phase: records the list index and view model of each placeholder still
            // present. Bars that are already TimePeriodBarControls are left as they are.
            for (var i = 0; i < bars.Count; i++)
            {
                var bar = bars[i];
                if (bar is TimePeriodBarControl)
                {
                    continue;
                }
                // Create a copy so that the collection doesn't change while we're iterating it
                if (bar is DataSourceBarControl dataSourceBarControl)
                {
                    TimePeriodDataSourceTreeViewModel vm = null;
                    _dispatcher.InvokeIfRequired(() =>
                    {
                        vm = dataSourceBarControl.DataContext as TimePeriodDataSourceTreeViewModel;
                    });
                    if (vm != null)
                    {
                        timePeriodPlaceholders.Add(i, vm);
                        if (cancellationToken.IsCancellationRequested)
                        {
                            return;
                        }
                    }
                }
            }

            // Second phase: for each placeholder, takes periods from the cache, or fetches and
            // caches them, then swaps in a time-period bar. Only replacements happen here, so the
            // indices recorded above stay valid.
            foreach (var placeholder in timePeriodPlaceholders)
            {
                var index = placeholder.Key;
                var vm = placeholder.Value;

                List<TimePeriod> dsTimePeriods = null;
                bool foundCacheResult = false;
                lock (_cachedData)
                {
                    if (_cachedData.ContainsKey(vm.Id))
                    {
                        dsTimePeriods = _cachedData[vm.Id];
                        foundCacheResult = true;
                    }
                }

                if (!foundCacheResult)
                {
                    // Only a cache miss reaches the view model.
                    dsTimePeriods = await vm.GetTimePeriodsAsync(minimumResolution, cancellationToken);
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    // A null result is not cached, so the next pass asks again; the bar below is
                    // still built, with null periods.
                    if (dsTimePeriods != null)
                    {
                        lock (_cachedData)
                        {
                            _cachedData.Add(vm.Id, dsTimePeriods);
                        }
                    }
                }

                _dispatcher.InvokeIfRequired(() =>
                {
                    // Checked again on the UI thread so that a pass cancelled in the meantime does
                    // not overwrite bars.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    var tpBar = new TimePeriodBarControl(
                        dsTimePeriods,
                        vm.Color,
                        vm.Id)
                    {
                        Height = BarHeight,
                        Margin = new Thickness(0, 2, 0, 2)
                    };

                    // Add bindings for DisplayStart and DisplayEnd to our current display region
                    {
                        // The bindings make the bar follow this control's display span and the
                        // view model's check state without being rebuilt.
                        var b = new Binding("DisplayStart")
                        {
                            Source = this
                        };
                        tpBar.SetBinding(TimePeriodBarControl.DisplayStartProperty, b);
                    }

                    {
                        var b = new Binding("DisplayEnd")
                        {
                            Source = this
                        };
                        tpBar.SetBinding(TimePeriodBarControl.DisplayEndProperty, b);
                    }

                    {
                        var b = new Binding("IsChecked")
                        {
                            Source = vm
                        };
                        tpBar.SetBinding(TimePeriodBarControl.IsCheckedProperty, b);
                    }

                    // Replaces the placeholder in place, which keeps BarList's count and order.
                    BarList.Items[index] = tpBar;
                });

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
            }
        }

        private async tasklibrary.Task<int> AddBarsRecursivelyAsync(int insertIndex, TimePeriodDataSourceTreeViewModel viewModel, ItemsControl itemsControl)
        {
            // Inserts a placeholder for viewModel at insertIndex and, when its tree item is
            // expanded, recurses into the children in order. It returns the total number of bars
            // inserted. Example: an item with two leaf children returns 3 when expanded and 1 when
            // collapsed; a null or non-TreeViewItem container returns 0.
            if (itemsControl == null)
            {
                return 0;
            }

            var parentTreeViewItem = itemsControl as TreeViewItem;
            if (parentTreeViewItem == null)
            {
                return 0;
            }

            // Get state on UI thread
            var isExpanded = false;
            var numChildren = 0;
            // Called from background passes, so tree state is read through the dispatcher.
            _dispatcher.InvokeIfRequired(() =>
            {
                isExpanded = parentTreeViewItem.IsExpanded;
                numChildren = itemsControl.Items.Count;
            });

            // Insert a bar for this item
            var index = insertIndex;
            _dispatcher.InvokeIfRequired(() =>
            {
                InsertBar(index, viewModel);
            });

            // Add the number of inserted bars so far (we don't want to insert in the wrong place)
            insertIndex += 1;

            // The number of bars inserted is always at least 1 (for this item)
            var numBarsInserted = 1;

            // If the item is expanded, then recursively insert all the sub-items
            if (isExpanded)
            {
                for (var i = 0; i < numChildren; i++)
                {
                    TimePeriodDataSourceTreeViewModel vm = null;
                    _dispatcher.InvokeIfRequired(() =>
                    {
                        vm = itemsControl.Items[i] as TimePeriodDataSourceTreeViewModel;
                    });
                    if (vm == null)
                    {
                        continue;
                    }

                    // NOTE: Could potentially return null if the sub-item is not yet generated
                    var subItem = itemsControl.ItemContainerGenerator.ContainerFromIndex(i) as ItemsControl;

                    var numBarsAdded = await AddBarsRecursivelyAsync(insertIndex, vm, subItem);

                    numBarsInserted += numBarsAdded;

                    // The next sibling goes after everything this child's subtree inserted.
                    insertIndex += numBarsAdded;
                }
            }

            return numBarsInserted;
        }

        private void InsertBar(int insertIndex, TimePeriodDataSourceTreeViewModel viewModel)
        {
            // The data source id lets GetDataSourceIndex find this bar, and the DataContext lets
            // FillInBarData pick up the view model. The insert must happen on the UI thread.
            var bar = new DataSourceBarControl(viewModel.DataSource.DataSourceId)
            {
                DataContext = viewModel,
                Height = BarHeight,
                Margin = new Thickness(0, 2, 0, 2)
            };

            BarList.Items.Insert(insertIndex, bar);
        }

        private TimeSpan CalculateMinimumResolution()
        {
            // NOTE: Arbitrarily define the minimum resolution to be the time it takes to move the mouse by one pixel

            if (ActualWidth <= 0)
            {
                // With no width yet, every span maps to the single key TimeSpan.Zero.
                return TimeSpan.Zero;
            }

            var displayRange = TimeSpan.Zero;
            _dispatcher.InvokeIfRequired(() =>
            {
                displayRange = DisplayEnd - DisplayStart;
            });

            TimeSpan minRes;

            if (displayRange.TotalHours < 1.0)
            {
                minRes = TimeSpan.FromSeconds(displayRange.TotalSeconds / ActualWidth);
            }
            else if (displayRange.TotalDays < 1.0)
            {
                minRes = TimeSpan.FromMinutes(displayRange.TotalMinutes / ActualWidth);
            }
            else
            {
                minRes = TimeSpan.FromHours(displayRange.TotalHours / ActualWidth);
            }

            return minRes;
        }

        private void OnTimelineLoaded(object sender, RoutedEventArgs e)
        {
            // Starts the axis on the current selection, then begins listening for zoombar changes.
            if (!(Timeline.Axis is DateTimeAxis axis))
            {
                return;
            }

            axis.Minimum = SelectedStart;
            axis.Maximum = SelectedEnd;

            Timeline.Zoombar.ZoomChanged += OnZoomChanged;
        }

        private void OnTimelineUnloaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes on unload so the zoombar no longer calls back into this control.
            Timeline.Zoombar.ZoomChanged -= OnZoomChanged;
        }

        private void OnZoomChanged(object sender, ZoomChangedEventArgs e)
        {
            UpdateZoom();
        }

        /// <summary>
        /// The reverse of the selection callbacks: after the zoombar moves, reads the axis's
        /// visible and actual bounds. It publishes the display bounds and the selection, which
        /// reaches the view model through the two-way binding, and copies the zoombar fractions.
        /// </summary>
        private void UpdateZoom()
        {
            if (UpdatingZoom || UpdatingScale)
            {
                return;
            }

            if (!(Timeline.Axis is DateTimeAxis axis))
            {
                return;
            }

            // Zoom events that arrive before the axis has loaded are ignored.
            if (!axis.IsLoaded)
            {
                return;
            }

            // Set before SelectedStart and SelectedEnd are written, so their callbacks return
            // instead of pushing the values back into the zoombar.
            UpdatingZoom = true;

            var visibleMin = DateTime.SpecifyKind(axis.VisibleMinimum, DateTimeKind.Utc);
            var visibleMax = DateTime.SpecifyKind(axis.VisibleMaximum, DateTimeKind.Utc);

            DisplayStart = DateTime.SpecifyKind(axis.ActualMinimum, DateTimeKind.Utc);
            DisplayEnd = DateTime.SpecifyKind(axis.ActualMaximum, DateTimeKind.Utc);

            SelectedStart = visibleMin;
            SelectedEnd = visibleMax;

            if (Timeline.Zoombar != null)
            {
                RangeStart = Timeline.Zoombar.Range.Minimum;
                RangeEnd = Timeline.Zoombar.Range.Maximum;
            }

            UpdatingZoom = false;
        }
    }
}
