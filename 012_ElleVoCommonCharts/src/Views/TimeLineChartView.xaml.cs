/*
 * Keeps a timeline chart's zoombar in step with the selection and display dates held in a view
 * model. Setup subscribes to the view model and binds SelectedStart and SelectedEnd two-way to it.
 * Teardown cancels pending work, clears the series, and removes those bindings and handlers; a
 * data-context change runs Teardown before Setup. Selection changes flow into the zoombar as
 * fractions of the axis span, and zoombar changes flow back out as selected and display dates. The
 * UpdatingZoom and UpdatingScale flags are shared guards that stop each direction from
 * re-triggering the other.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Extensions;
using Infragistics.Controls;
using Infragistics.Controls.Timelines;
using DateTimeAxis = Infragistics.Controls.Timelines.DateTimeAxis;

namespace ElleVo.Common.Charts.Views
{
	public partial class TimeLineChartView
	{
		private const double BarHeight = 19d;

		/// <summary>
		/// Every change to this property, whether from the binding or from code, runs
		/// OnSelectedStartUpdated to move the zoombar.
		/// </summary>
		public static readonly DependencyProperty SelectedStartProperty = DependencyProperty.Register(
			"SelectedStart", typeof (DateTime), typeof (TimeLineChartView), new PropertyMetadata(
				OnSelectedStartUpdated));

		public static readonly DependencyProperty SelectedEndProperty = DependencyProperty.Register(
			"SelectedEnd", typeof (DateTime), typeof (TimeLineChartView), new PropertyMetadata(
				OnSelectedEndUpdated));

		/// <summary>
		/// Mirrors the zoombar's range minimum, which is a fraction of the whole axis span.
		/// </summary>
		public static readonly DependencyProperty RangeStartProperty = DependencyProperty.Register(
			"RangeStart", typeof (double), typeof (TimeLineChartView));

		public static readonly DependencyProperty RangeEndProperty = DependencyProperty.Register(
			"RangeEnd", typeof (double), typeof (TimeLineChartView));

		public static readonly DependencyProperty DisplayStartProperty = DependencyProperty.Register(
			"DisplayStart", typeof (DateTime), typeof (TimeLineChartView));

		public static readonly DependencyProperty DisplayEndProperty = DependencyProperty.Register(
			"DisplayEnd", typeof (DateTime), typeof (TimeLineChartView));

		public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
			"IsBusy", typeof (bool), typeof (TimeLineChartView));

		/// <summary>
		/// Serialises CancelAsync so only one caller cancels _cancellationTokenSource at a time.
		/// </summary>
		private readonly SemaphoreSlim _cancelSemaphore = new SemaphoreSlim(1, 1);

		/// <summary>
		/// The application dispatcher, captured once; it hooks shutdown and marshals reads of the
		/// display bounds in CalculateMinimumResolution.
		/// </summary>
		private readonly Dispatcher _dispatcher;

		private readonly SemaphoreSlim _updateSemaphore = new SemaphoreSlim(1, 1);

		/// <summary>
		/// Set from the DataContext; it is null when the context is not a TimeLineChartViewModel,
		/// and Setup then does nothing.
		/// </summary>
		private TimeLineChartViewModel _viewModel;

		#region CancellationTokenSource

		/// <summary>
		/// CancelAsync cancels this source only when it is not null.
		/// </summary>
		private CancellationTokenSource _cancellationTokenSource;

		#endregion

		public TimeLineChartView()
		{
			InitializeComponent();

			// ZoomChanged is attached and detached with the Timeline's own load lifecycle rather
			// than the view's.
			Timeline.Loaded += OnTimelineLoaded;
			Timeline.Unloaded += OnTimelineUnloaded;

			// Teardown also runs at application shutdown, so pending work is cancelled and
			// view-model handlers are removed.
			_dispatcher = Application.Current.Dispatcher;
			_dispatcher.ShutdownStarted += OnShutdownStarted;
		}

		#region DateTime Properties

		/// <summary>
		///     Gets/sets the SelectedStart property of the chart.
		/// </summary>
		public DateTime SelectedStart
		{
			get { return (DateTime) GetValue(SelectedStartProperty); }
			set { SetValue(SelectedStartProperty, value); }
		}

		/// <summary>
		///     Gets/sets the SelectedEnd property of the chart.
		/// </summary>
		public DateTime SelectedEnd
		{
			get { return (DateTime) GetValue(SelectedEndProperty); }
			set { SetValue(SelectedEndProperty, value); }
		}

		/// <summary>
		///     Gets/sets the RangeStart (Zoom Region) property of the chart.
		/// </summary>
		public double RangeStart
		{
			get { return (double) GetValue(RangeStartProperty); }
			set { SetValue(RangeStartProperty, value); }
		}

		/// <summary>
		///     Gets/sets the RangeEnd (Zoom Region) property of the chart.
		/// </summary>
		public double RangeEnd
		{
			get { return (double) GetValue(RangeEndProperty); }
			set { SetValue(RangeEndProperty, value); }
		}

		/// <summary>
		///     Gets/sets the DisplayStart (Visible min axis range) property of the chart.
		/// </summary>
		public DateTime DisplayStart
		{
			get { return (DateTime) GetValue(DisplayStartProperty); }
			set { SetValue(DisplayStartProperty, value); }
		}

		/// <summary>
		///     Gets/sets the DisplayEnd (Visible max axis range) property of the chart.
		/// </summary>
		public DateTime DisplayEnd
		{
			get { return (DateTime) GetValue(DisplayEndProperty); }
			set { SetValue(DisplayEndProperty, value); }
		}

		/// <summary>
		///     Gets/sets the IsBusy property of the chart
		/// </summary>
		public bool IsBusy
		{
			get { return (bool) GetValue(IsBusyProperty); }
			set { SetValue(IsBusyProperty, value); }
		}

		/// <summary>
		/// UpdatingZoom is set while the axis or zoombar changes are pushed outward, and
		/// UpdatingScale while a selection change is pushed into the zoombar; every sync handler
		/// returns early when either flag is set.
		/// </summary>
		public bool UpdatingZoom { get; private set; }
		public bool UpdatingScale { get; private set; }

		#endregion

		#region Range Properties

		/// <summary>
		///     Gets/sets the visible range property of the chart.
		/// </summary>
		public Range SelectedRange
		{
			// Passes straight through to the zoombar's range, whose minimum and maximum are
			// fractions of the axis span.
			get { return Timeline.Zoombar.Range; }
			set { Timeline.Zoombar.Range = value; }
		}

		#endregion

		#region Values Changed

		/// <summary>
		/// Turns a new SelectedStart into zoombar fractions by dividing the selection's offset and
		/// width in ticks by the whole axis span. Example: an axis from 00:00 to 10:00 with a
		/// selection from 02:00 to 07:00 gives an offset of 2h and a width of 5h over 10h, so the
		/// range becomes 0.2 to 0.7.
		/// </summary>
		private static void OnSelectedStartUpdated(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var chart = sender as TimeLineChartView;

			if (chart == null)
			{
				return;
			}

			// Ignores changes written by UpdateZoom or by another scale update, which would
			// otherwise loop back into the zoombar.
			if (chart.UpdatingZoom || chart.UpdatingScale)
			{
				return;
			}

			var axis = chart.Timeline.Axis as DateTimeAxis;
			if (axis == null)
			{
				return;
			}

			chart.UpdatingScale = true;

			var selectedStart = (DateTime) e.NewValue;
			var selectedEnd = chart.SelectedEnd;

			// Only the start is pinned to the axis minimum and only the end to the axis maximum;
			// the opposite sides are left as they are.
			if (selectedStart < axis.ActualMinimum)
			{
				selectedStart = axis.ActualMinimum;
			}

			if (selectedEnd > axis.ActualMaximum)
			{
				selectedEnd = axis.ActualMaximum;
			}

			double visibleRange = (selectedEnd - selectedStart).Ticks;
			double visibleRangeStart = (selectedStart - axis.ActualMinimum).Ticks;
			double overallRange = (axis.ActualMaximum - axis.ActualMinimum).Ticks;

			// An empty or inverted axis span would divide by zero or flip the range, so the guard
			// is cleared and nothing changes.
			if (overallRange <= 0d)
			{
				chart.UpdatingScale = false;
				return;
			}

			if (chart.Timeline.Zoombar != null)
			{
				chart.Timeline.Zoombar.Range.Minimum = visibleRangeStart / overallRange;
				chart.Timeline.Zoombar.Range.Maximum = (visibleRangeStart + visibleRange) / overallRange;

				// Copies the zoombar's resulting range into the bindable RangeStart and RangeEnd.
				chart.RangeStart = chart.Timeline.Zoombar.Range.Minimum;
				chart.RangeEnd = chart.Timeline.Zoombar.Range.Maximum;
			}

			// ReSharper disable once PossibleNullReferenceException
			chart.DisplayStart = DateTime.SpecifyKind(chart.DateTimeAxis.ActualMinimum, DateTimeKind.Utc);
			chart.DisplayEnd = DateTime.SpecifyKind(chart.DateTimeAxis.ActualMaximum, DateTimeKind.Utc);

			chart.UpdatingScale = false;
		}

		/// <summary>
		/// Applies the same mapping as OnSelectedStartUpdated, driven by a new SelectedEnd, with
		/// the start read from SelectedStart; it stops when the axis span is zero.
		/// </summary>
		private static void OnSelectedEndUpdated(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var chart = sender as TimeLineChartView;

			if (chart == null)
			{
				return;
			}

			if (chart.UpdatingZoom || chart.UpdatingScale)
			{
				return;
			}

			var axis = chart.Timeline.Axis as DateTimeAxis;
			if (axis == null)
			{
				return;
			}

			chart.UpdatingScale = true;

			var selectedEnd = (DateTime) e.NewValue;
			var selectedStart = chart.SelectedStart;

			if (selectedStart < axis.ActualMinimum)
			{
				selectedStart = axis.ActualMinimum;
			}

			if (selectedEnd > axis.ActualMaximum)
			{
				selectedEnd = axis.ActualMaximum;
			}

			double visibleRange = (selectedEnd - selectedStart).Ticks;
			double visibleRangeStart = (selectedStart - axis.ActualMinimum).Ticks;
			double overallRange = (axis.ActualMaximum - axis.ActualMinimum).Ticks;

			if (Math.Abs(overallRange) < double.Epsilon)
			{
				chart.UpdatingScale = false;
				return;
			}

			if (chart.Timeline.Zoombar != null)
			{
				chart.Timeline.Zoombar.Range.Minimum = visibleRangeStart / overallRange;
				chart.Timeline.Zoombar.Range.Maximum = (visibleRangeStart + visibleRange) / overallRange;

				chart.RangeStart = chart.Timeline.Zoombar.Range.Minimum;
				chart.RangeEnd = chart.Timeline.Zoombar.Range.Maximum;
			}

			chart.DisplayStart = DateTime.SpecifyKind(chart.DateTimeAxis.ActualMinimum, DateTimeKind.Utc);
			chart.DisplayEnd = DateTime.SpecifyKind(chart.DateTimeAxis.ActualMaximum, DateTimeKind.Utc);

			chart.UpdatingScale = false;
		}

		#endregion

		#region Events

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Setup runs only once a view model has been captured, and Setup rechecks IsLoaded
			// itself.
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
			Teardown();
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Teardown runs first so the previous view model's handlers and bindings are gone
			// before the new one is captured; if the view is not loaded yet, OnLoaded calls Setup
			// later.
			Teardown();

			_viewModel = e.NewValue as TimeLineChartViewModel;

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
		/// Because the method awaits CancelAsync, clearing the series and the subscriptions may
		/// finish after the caller has already returned.
		/// </summary>
		private async void Teardown()
		{
			await CancelAsync();

			Timeline.Series.Clear();

			if (_viewModel != null)
			{
				// Clearing the two-way bindings stops later property changes from writing back
				// into the old view model.
				BindingOperations.ClearBinding(this, SelectedStartProperty);
				BindingOperations.ClearBinding(this, SelectedEndProperty);

				_viewModel.PropertyChanged -= OnViewModelPropertyChanged;
				_viewModel.Zoomed -= OnZoomed;
			}
		}

		/// <summary>
		/// The display bounds are pushed into the axis before the selection is bound, because
		/// binding fires the selection callbacks, and these map the selection against the axis's
		/// actual bounds.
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

			UpdateDisplayStart();
			UpdateDisplayEnd();

			var browseStartBinding = new Binding("SelectedStart") {Source = _viewModel, Mode = BindingMode.TwoWay};
			SetBinding(SelectedStartProperty, browseStartBinding);

			var browseEndBinding = new Binding("SelectedEnd") {Source = _viewModel, Mode = BindingMode.TwoWay};
			SetBinding(SelectedEndProperty, browseEndBinding);
		}

		/// <summary>
		/// Only DisplayStart and DisplayEnd are handled; other view-model properties are ignored
		/// here.
		/// </summary>
		private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "DisplayStart":
					UpdateDisplayStart();
					break;

				case "DisplayEnd":
					UpdateDisplayEnd();
					break;
			}
		}

		/// <summary>
		/// Cancels any pending work before recomputing the resolution for the new zoom.
		/// </summary>
		private async void OnZoomed(object sender, EventArgs e)
		{
			await CancelAsync();

			CalculateMinimumResolution();
		}

		/// <summary>
		/// Sets the axis minimum from the view model and resets the zoombar start to 0;
		/// DisplayStart then reports the axis's resolved ActualMinimum stamped as UTC.
		/// </summary>
		private void UpdateDisplayStart()
		{
			if (UpdatingZoom || UpdatingScale)
			{
				return;
			}

			// While set, this flag makes the selection callbacks and UpdateZoom return early as
			// the axis and zoombar change.
			UpdatingZoom = true;

			DateTimeAxis.Minimum = _viewModel.DisplayStart;
			RangeStart = 0d;

			if (Timeline.Zoombar != null)
			{
				Timeline.Zoombar.Range.Minimum = 0d;
			}

			// ReSharper disable once PossibleNullReferenceException
			DisplayStart = DateTime.SpecifyKind(DateTimeAxis.ActualMinimum, DateTimeKind.Utc);

			UpdatingZoom = false;
		}

		/// <summary>
		/// Mirrors UpdateDisplayStart for the end: the axis maximum comes from the view model and
		/// the zoombar end is reset to 1.
		/// </summary>
		private void UpdateDisplayEnd()
		{
			if (UpdatingZoom || UpdatingScale)
			{
				return;
			}

			UpdatingZoom = true;

			DateTimeAxis.Maximum = _viewModel.DisplayEnd;
			RangeEnd = 1d;

			if (Timeline.Zoombar != null)
			{
				Timeline.Zoombar.Range.Maximum = 1d;
			}

			// ReSharper disable once PossibleNullReferenceException
			DisplayEnd = DateTime.SpecifyKind(DateTimeAxis.ActualMaximum, DateTimeKind.Utc);

			UpdatingZoom = false;
		}

		/// <summary>
		/// The finally block releases the semaphore even if Cancel throws from a registered
		/// callback, so later calls cannot block.
		/// </summary>
		private async Task CancelAsync()
		{
			await _cancelSemaphore.WaitAsync();

			try
			{
				if (_cancellationTokenSource != null)
				{
					_cancellationTokenSource.Cancel();
				}
			}
			finally
			{
				_cancelSemaphore.Release();
			}
		}

		/// <summary>
		/// Returns the time one horizontal pixel covers for the current display span, counting in
		/// seconds under an hour, minutes under a day and hours otherwise. Example: 30 minutes over
		/// 900 pixels gives 1800 / 900 = 2 seconds, and 12 hours over 720 pixels gives 720 / 720 =
		/// 1 minute.
		/// </summary>
		private TimeSpan CalculateMinimumResolution()
		{
			// A zero width would divide by zero, so TimeSpan.Zero is returned.
			if (ActualWidth <= 0)
			{
				return TimeSpan.Zero;
			}

			TimeSpan displayRange = TimeSpan.Zero;
			// DisplayStart and DisplayEnd are dependency properties that WPF lets only the owning
			// thread read, so the span is read through the captured dispatcher.
			_dispatcher.InvokeIfRequired(delegate { displayRange = DisplayEnd - DisplayStart; });

			TimeSpan minimum;
			if (displayRange.TotalHours < 1)
			{
				minimum = TimeSpan.FromSeconds(displayRange.TotalSeconds / ActualWidth);
			}
			else if (displayRange.TotalDays < 1)
			{
				minimum = TimeSpan.FromMinutes(displayRange.TotalMinutes / ActualWidth);
			}
			else
			{
				minimum = TimeSpan.FromHours(displayRange.TotalHours / ActualWidth);
			}

			return minimum;
		}

		#endregion

		#region Zoombar Properties

		private void OnTimelineLoaded(object sender, RoutedEventArgs e)
		{
			// ZoomChanged is attached only when a zoombar exists; OnTimelineUnloaded detaches it
			// under the same check.
			if (Timeline.Zoombar != null)
			{
				Timeline.Zoombar.ZoomChanged += OnZoomChanged;
			}
		}

		private void OnTimelineUnloaded(object sender, RoutedEventArgs e)
		{
			if (Timeline.Zoombar != null)
			{
				Timeline.Zoombar.ZoomChanged -= OnZoomChanged;
			}
		}

		private void OnZoomChanged(object sender, ZoomChangedEventArgs e)
		{
			UpdateZoom();
		}

		/// <summary>
		/// Pushes zoombar changes outward: the axis's visible bounds become SelectedStart and
		/// SelectedEnd, which flow to the view model through the two-way bindings. Its actual
		/// bounds become DisplayStart and DisplayEnd, and the zoombar fractions are copied into
		/// RangeStart and RangeEnd.
		/// </summary>
		private void UpdateZoom()
		{
			if (UpdatingZoom || UpdatingScale)
			{
				return;
			}

			// This flag is set before SelectedStart and SelectedEnd are written, so their change
			// callbacks return early instead of moving the zoombar again.
			UpdatingZoom = true;

			var axis = Timeline.Axis as DateTimeAxis;
			if (axis == null)
			{
				return;
			}

			// SpecifyKind only labels the axis values as UTC; it does not shift the clock time.
			var visibleStart = DateTime.SpecifyKind(axis.VisibleMinimum, DateTimeKind.Utc);
			var visibleEnd = DateTime.SpecifyKind(axis.VisibleMaximum, DateTimeKind.Utc);

			DisplayStart = DateTime.SpecifyKind(axis.ActualMinimum, DateTimeKind.Utc);
			DisplayEnd = DateTime.SpecifyKind(axis.ActualMaximum, DateTimeKind.Utc);

			SelectedStart = visibleStart;
			SelectedEnd = visibleEnd;

			if (Timeline.Zoombar != null)
			{
				RangeStart = Timeline.Zoombar.Range.Minimum;
				RangeEnd = Timeline.Zoombar.Range.Maximum;
			}

			UpdatingZoom = false;
		}

		#endregion
	}
}
