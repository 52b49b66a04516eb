/*
 * Wraps an Infragistics timeline whose date-time axis spans the view model's display window and
 * whose zoombar marks the selected window as fractions from 0 to 1 of that span. SelectedStart and
 * SelectedEnd are bound two-way to the view model. A change from the view model is converted into
 * zoombar fractions, and a zoombar move is converted back into selected times and display limits.
 * The UpdatingZoom and UpdatingScale flags are raised around each conversion so that the resulting
 * property changes do not feed back into the other path. Setup draws the sessions and attaches
 * bindings and handlers, and Teardown cancels work, clears state and detaches. Zoom events pick a
 * cache dictionary keyed by time per pixel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.NavViewCore.DataTimeSelection.ViewModels;
using Infragistics.Controls;
using Infragistics.Controls.Timelines;
using Binding = System.Windows.Data.Binding;

namespace ElleVo.NavViewCore.DataTimeSelection.Views
{
    public partial class DataTimeSelectorView : UserControl
	{
		#region Public Properties

		public static readonly DependencyProperty SelectedStartProperty = DependencyProperty.Register( "SelectedStart", typeof(DateTime), typeof(DataTimeSelectorView), new PropertyMetadata( OnSelectedStartUpdated ) );

		public static readonly DependencyProperty SelectedEndProperty = DependencyProperty.Register( "SelectedEnd", typeof(DateTime), typeof(DataTimeSelectorView), new PropertyMetadata( OnSelectedEndUpdated ) );

		public static readonly DependencyProperty RangeStartProperty = DependencyProperty.Register( "RangeStart", typeof(double), typeof(DataTimeSelectorView) );

		public static readonly DependencyProperty RangeEndProperty = DependencyProperty.Register( "RangeEnd", typeof(double), typeof(DataTimeSelectorView) );

		public static readonly DependencyProperty DisplayStartProperty = DependencyProperty.Register( "DisplayStart", typeof(DateTime), typeof(DataTimeSelectorView) );

		public static readonly DependencyProperty DisplayEndProperty = DependencyProperty.Register( "DisplayEnd", typeof(DateTime), typeof(DataTimeSelectorView) );

		public DateTime SelectedStart
		{
			get => (DateTime)GetValue( SelectedStartProperty );
			set => SetValue( SelectedStartProperty, value );
		}

		public DateTime SelectedEnd
		{
			get => (DateTime)GetValue( SelectedEndProperty );
			set => SetValue( SelectedEndProperty, value );
		}

		public double RangeStart
		{
			get => (double)GetValue( RangeStartProperty );
			set => SetValue( RangeStartProperty, value );
		}

		public double RangeEnd
		{
			get => (double)GetValue( RangeEndProperty );
			set => SetValue( RangeEndProperty, value );
		}

		public DateTime DisplayStart
		{
			get => (DateTime)GetValue( DisplayStartProperty );
			set => SetValue( DisplayStartProperty, value );
		}

		public DateTime DisplayEnd
		{
			get => (DateTime)GetValue( DisplayEndProperty );
			set => SetValue( DisplayEndProperty, value );
		}

		public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register( "IsBusy", typeof(bool), typeof(DataTimeSelectorView) );

		public bool IsBusy
		{
			get => (bool)GetValue( IsBusyProperty );
			set => SetValue( IsBusyProperty, value );
		}

		/// <summary>
		/// True while the axis or zoombar is being moved to follow the view model or a zoombar
		/// change. The selected-time handlers and the update methods return early while this flag
		/// or UpdatingScale is set.
		/// </summary>
		public bool UpdatingZoom { get; private set; }

		/// <summary>
		/// True while a selected-time change is being turned into zoombar fractions.
		/// </summary>
		public bool UpdatingScale { get; private set; }

		/// <summary>
		/// Reads and writes the zoombar range directly, with no flag set and no conversion.
		/// </summary>
		public Range SelectedRange
		{
			get => Timeline.Zoombar.Range;
			set => Timeline.Zoombar.Range = value;
		}

		#endregion

		#region Private Fields

		// ReSharper disable once InconsistentNaming
		private const double BarHeight = 19.0;

		/// <summary>
		/// Set on each DataContext change; it is null when the context is not a
		/// DataTimeSelectorViewModel, in which case Setup does nothing.
		/// </summary>
		private DataTimeSelectorViewModel _viewModel;

		private readonly SemaphoreSlim _updateSemaphore = new SemaphoreSlim( 1, 1 );

		private readonly SemaphoreSlim _cancelSemaphore = new SemaphoreSlim( 1, 1 );

		private CancellationTokenSource _cancellationTokenSource;

		private readonly System.Windows.Threading.Dispatcher _dispatcher;

		/// <summary>
		/// The per-Guid cache for the current resolution. It is one of the values in
		/// _cachedZoomLevels and is swapped when a zoom changes the resolution.
		/// </summary>
		private Dictionary<Guid, List<TimePeriod>> _cachedData;

		/// <summary>
		/// Keyed by CalculateMinimumResolution, so returning to an earlier time per pixel reuses
		/// that dictionary.
		/// </summary>
		private readonly Dictionary<TimeSpan, Dictionary<Guid, List<TimePeriod>>> _cachedZoomLevels = new Dictionary<TimeSpan, Dictionary<Guid, List<TimePeriod>>>();

		#endregion
        
        #region Constructors

        public DataTimeSelectorView()
		{
			InitializeComponent();
		    Timeline.Loaded += OnTimelineLoaded;
		    Timeline.Unloaded += OnTimelineUnloaded;

            // Get a wpf dispatcher for UI operations
            _dispatcher = Application.Current.Dispatcher;

            // Cancel the token to signal exit
            _dispatcher.ShutdownStarted += OnShutdownStarted;
		}
        
        #endregion

        #region Event Handlers

        /// <summary>
        /// Turns a new start time into zoombar fractions of the axis span. Example: axis
        /// 00:00-10:00, start 02:00, end 06:00 gives minDiff 2 h, deltaMin 4 h and a total of 10 h,
        /// so the zoombar runs from 0.2 to 0.6.
        /// </summary>
        private static void OnSelectedStartUpdated( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			var senderAsTimeline = sender as DataTimeSelectorView;
			var newSelectedStart = (DateTime)e.NewValue;

			if ( senderAsTimeline == null )
			{
                return;
            }

			// Changes made by the control's own update methods are ignored so that they do not
			// loop back.
			if ( senderAsTimeline.UpdatingZoom || senderAsTimeline.UpdatingScale )
			{
				return;
			}

			var dateTimeAxis = senderAsTimeline.Timeline.Axis as DateTimeAxis;

			if ( dateTimeAxis == null )
			{
                return;
            }

			// Set before any zoombar write and cleared on every exit after this point, so the zoom
			// handler ignores the changes made here.
			senderAsTimeline.UpdatingScale = true;

			var minimumTicks = dateTimeAxis.ActualMinimum;
			var maximumTicks = dateTimeAxis.ActualMaximum;

			var fromDate = newSelectedStart;
			var toDate = senderAsTimeline.SelectedEnd;

			// make sure that from and to are within the total range
			if ( fromDate < minimumTicks )
			{
				fromDate = minimumTicks;
			}

			if ( toDate > maximumTicks )
			{
				toDate = maximumTicks;
			}

			double deltaMin = ( toDate - fromDate ).Ticks;
			double minDiff = ( fromDate - minimumTicks ).Ticks;
            double totalRangeDiff = ( maximumTicks - minimumTicks ).Ticks;

            // An empty or reversed axis span would divide by zero or invert the fractions, so
            // nothing is moved.
            if ( totalRangeDiff <= 0 )
			{
				senderAsTimeline.UpdatingScale = false;
				return;
            }

            if ( senderAsTimeline.Timeline.Zoombar != null )
			{
				senderAsTimeline.Timeline.Zoombar.Range.Minimum = minDiff / totalRangeDiff;
				senderAsTimeline.Timeline.Zoombar.Range.Maximum = ( minDiff + deltaMin ) / totalRangeDiff;

				senderAsTimeline.RangeStart = senderAsTimeline.Timeline.Zoombar.Range.Minimum;
				senderAsTimeline.RangeEnd = senderAsTimeline.Timeline.Zoombar.Range.Maximum;
            }
			
			// SpecifyKind stamps the axis limits as UTC without shifting the clock value.
			senderAsTimeline.DisplayStart = DateTime.SpecifyKind( senderAsTimeline.DateTimeAxis.ActualMinimum, DateTimeKind.Utc );
			senderAsTimeline.DisplayEnd = DateTime.SpecifyKind( senderAsTimeline.DateTimeAxis.ActualMaximum, DateTimeKind.Utc );

			senderAsTimeline.UpdatingScale = false;
        }

		/// <summary>
		/// Same conversion as OnSelectedStartUpdated, keeping the current start and taking the new
		/// end.
		/// </summary>
		private static void OnSelectedEndUpdated( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			var senderAsTimeline = sender as DataTimeSelectorView;
			var newSelectedEnd = (DateTime)e.NewValue;

            if ( senderAsTimeline == null )
			{
                return;
            }

			if ( senderAsTimeline.UpdatingZoom || senderAsTimeline.UpdatingScale )
			{
				return;
			}

			var dateTimeAxis = senderAsTimeline.Timeline.Axis as DateTimeAxis;

			if ( dateTimeAxis == null )
			{
                return;
            }

			senderAsTimeline.UpdatingScale = true;

			var minimumTicks = dateTimeAxis.ActualMinimum;
			var maximumTicks = dateTimeAxis.ActualMaximum;

			var fromDate = senderAsTimeline.SelectedStart;
			var toDate = newSelectedEnd;

			// make sure that from and to are within the total range
			if ( fromDate < minimumTicks )
			{
				fromDate = minimumTicks;
			}

			if ( toDate > maximumTicks )
			{
				toDate = maximumTicks;
			}

			double range = ( toDate - fromDate ).Ticks;
			double minDiff = ( fromDate - minimumTicks ).Ticks;

			double totalRange = ( maximumTicks - minimumTicks ).Ticks;

			// Stops only when the axis span is zero.
			if ( Math.Abs( totalRange ) < double.Epsilon )
			{
				senderAsTimeline.UpdatingScale = false;
                return;
            }

            if ( senderAsTimeline.Timeline.Zoombar != null )
			{
				senderAsTimeline.Timeline.Zoombar.Range.Minimum = minDiff / totalRange;
				senderAsTimeline.Timeline.Zoombar.Range.Maximum = ( minDiff + range ) / totalRange;

				senderAsTimeline.RangeStart = senderAsTimeline.Timeline.Zoombar.Range.Minimum;
				senderAsTimeline.RangeEnd = senderAsTimeline.Timeline.Zoombar.Range.Maximum;
            }

			senderAsTimeline.DisplayStart = DateTime.SpecifyKind( senderAsTimeline.DateTimeAxis.ActualMinimum, DateTimeKind.Utc );
			senderAsTimeline.DisplayEnd = DateTime.SpecifyKind( senderAsTimeline.DateTimeAxis.ActualMaximum, DateTimeKind.Utc );

			senderAsTimeline.UpdatingScale = false;
        }

		private void OnLoaded( object sender, RoutedEventArgs e )
        {
	        if ( _viewModel == null )
	        {
		        return;
	        }

	        var timer = new System.Diagnostics.Stopwatch();
	        timer.Start();

	        // Setup strategy:
	        // USER SWITCHES TAB -> SETUP

	        Setup();

	        timer.Stop();
        }

        private void OnUnloaded( object sender, RoutedEventArgs e )
        {
            // Teardown strategy:
            // USER SWITCHES TAB -> TEARDOWN

            Teardown();
        }

        /// <summary>
        /// Detaches the previous view model before switching. If the control is not loaded yet,
        /// Setup is left to the load handler.
        /// </summary>
        private void OnDataContextChanged( object sender, DependencyPropertyChangedEventArgs e )
        {
            Teardown();

            _viewModel = e.NewValue as DataTimeSelectorViewModel;

            if ( !IsLoaded )
            {
                return;
            }

            Setup();
        }

        /// <summary>
        /// Cancels pending work when the application's dispatcher shuts down.
        /// </summary>
        private void OnShutdownStarted( object sender, EventArgs e ) => Teardown();

        /// <summary>
        /// Cancel any outstanding requests and tear down bindings.
        /// </summary>
        private async void Teardown()
        {
	        // async void, so callers cannot observe a failure here. Caches and series are cleared
	        // even without a view model, while bindings and handlers are removed only when one is
	        // attached.
	        await CancelAsync();
	        _cachedZoomLevels.Clear();
	        Timeline.Series.Clear();

	        if ( _viewModel == null )
	        {
		        return;
	        }

	        // Clearing the bindings stops later view-model selection changes from reaching this
	        // control.
	        BindingOperations.ClearBinding( this, SelectedStartProperty );
	        BindingOperations.ClearBinding( this, SelectedEndProperty );

	        _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
	        _viewModel.Zoomed -= OnZoomed;
        }

        /// <summary>
        /// Establish bindings and monitoring.
        /// </summary>
        private void Setup()
        {
	        // Does its work only when the control is both loaded and bound to a view model, so
	        // whichever of OnLoaded and OnDataContextChanged runs last completes it.
	        if ( !IsLoaded || _viewModel == null )
	        {
		        return;
	        }

	        _viewModel.PropertyChanged += OnViewModelPropertyChanged;
	        _viewModel.Zoomed += OnZoomed;

	        // Each session becomes one entry that starts at the session start and lasts for its
	        // duration.
	        var series = new DateTimeSeries();
	        var minimumStart = DateTime.MaxValue;
	        var maximumEnd = DateTime.MinValue;

	        foreach ( var period in _viewModel.Sessions )
	        {
		        var entry = new DateTimeEntry { Time = period.Start, Duration = period.Duration };
		        series.Entries.Add( entry );

		        if ( entry.Time < minimumStart )
		        {
			        minimumStart = entry.Time;
		        }

		        if ( entry.EndTime > maximumEnd )
		        {
			        maximumEnd = entry.EndTime;
		        }
	        }

	        Timeline.Series.Add( series );

	        // Pushes the view model's display window onto the axis and resets the zoombar to the
	        // full width.
	        UpdateDisplayStart();
	        UpdateDisplayEnd();

	        _cachedData = new Dictionary<Guid, List<TimePeriod>>();
	        // Dictionary.Add throws on a key that is already present, so this relies on Teardown
	        // having emptied the cache.
	        _cachedZoomLevels.Add( CalculateMinimumResolution(), _cachedData );

            // bind our view model's selected start and end
	        var selectedStartBinding = new Binding( nameof(_viewModel.SelectedStart) ) {
		        Source = _viewModel,
		        Mode = BindingMode.TwoWay
	        };

	        // Two-way, so zoombar moves written to SelectedStart reach the view model, and
	        // view-model changes arrive through OnSelectedStartUpdated.
	        SetBinding( SelectedStartProperty, selectedStartBinding );

	        var selectedEndBinding = new Binding( nameof(_viewModel.SelectedEnd) ) {
		        Source = _viewModel,
		        Mode = BindingMode.TwoWay
	        };

	        SetBinding( SelectedEndProperty, selectedEndBinding );
        }

		#endregion

		#region Protected Methods

		private void OnViewModelPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
		{
			// Only the display window is handled here; selection changes arrive through the
			// bindings.
			switch ( e.PropertyName )
			{
				case nameof(_viewModel.DisplayStart):
					UpdateDisplayStart();

					break;

				case nameof(_viewModel.DisplayEnd):
					UpdateDisplayEnd();

					break;
			}
		}

		/// <summary>
		/// Cancels pending work, then reuses the dictionary cached for the new time per pixel or
		/// stores a fresh one under it.
		/// </summary>
		private async void OnZoomed( object sender, EventArgs e )
		{
			await CancelAsync();

			var minimumResolution = CalculateMinimumResolution();

			lock ( _cachedData )
			{
				if ( _cachedZoomLevels.ContainsKey( minimumResolution ) )
				{
					_cachedData = _cachedZoomLevels[minimumResolution];

					return;
				}

				_cachedData = new Dictionary<Guid, List<TimePeriod>>();
				_cachedZoomLevels.Add( minimumResolution, _cachedData );
			}
		}

		#endregion

		#region Private Methods

		private void UpdateDisplayStart()
		{
			if ( UpdatingZoom || UpdatingScale )
			{
				return;
			}

			// Flagged so that the axis and zoombar writes below are not taken as a user zoom,
			// which would overwrite the selection.
			UpdatingZoom = true;

			DateTimeAxis.Minimum = _viewModel.DisplayStart;
			// A new display start puts the zoombar's left edge back at the start of the axis.
			RangeStart = 0.0;

			if ( Timeline.Zoombar != null )
			{
				Timeline.Zoombar.Range.Minimum = 0.0;
			}

			DisplayStart = DateTime.SpecifyKind( DateTimeAxis.ActualMinimum, DateTimeKind.Utc );
			UpdatingZoom = false;
		}

		private void UpdateDisplayEnd()
		{
			if ( UpdatingZoom || UpdatingScale )
			{
				return;
			}

			UpdatingZoom = true;

			DateTimeAxis.Maximum = _viewModel.DisplayEnd;
			// A new display end puts the zoombar's right edge back at the end of the axis.
			RangeEnd = 1.0;

			if ( Timeline.Zoombar != null )
			{
				Timeline.Zoombar.Range.Maximum = 1.0;
			}

			DisplayEnd = DateTime.SpecifyKind( DateTimeAxis.ActualMaximum, DateTimeKind.Utc );
			UpdatingZoom = false;
		}

		/// <summary>
		/// Cancel existing requests in a thread safe way.
		/// </summary>
		private async Task CancelAsync()
		{
			// The semaphore admits one caller at a time; cancellation happens only when a token
			// source exists.
			await _cancelSemaphore.WaitAsync();
			try
			{
				if ( _cancellationTokenSource != null )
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
		/// Returns the time covered by one device-independent pixel of control width. Example: a
		/// 30-minute window at width 600 gives 1800 s / 600 = 3 s, and a 6-hour window at width 720
		/// gives 360 min / 720 = 0.5 min. A zero or negative width returns TimeSpan.Zero instead of
		/// dividing by it.
		/// </summary>
		private TimeSpan CalculateMinimumResolution()
		{
			if ( ActualWidth <= 0.0 )
			{
				return TimeSpan.Zero;
			}

			var displayRange = TimeSpan.Zero;

			// Marshal the operation to the main thread as it's bound to UI
			_dispatcher.InvokeIfRequired( () => displayRange = DisplayEnd - DisplayStart );

			TimeSpan result;

			// The unit only chooses which TimeSpan factory is used; each branch divides the window
			// by the width.
			if ( displayRange.TotalHours < 1.0 )
			{
				result = TimeSpan.FromSeconds( displayRange.TotalSeconds / ActualWidth );
			}
			else if ( displayRange.TotalDays < 1.0 )
			{
				result = TimeSpan.FromMinutes( displayRange.TotalMinutes / ActualWidth );
			}
			else
			{
				result = TimeSpan.FromHours( displayRange.TotalHours / ActualWidth );
			}

			return result;
		}

		private void OnTimelineLoaded( object sender, RoutedEventArgs e )
		{
			// Removing before adding keeps the shutdown handler subscribed once, even though the
			// constructor has already subscribed it.
			_dispatcher.ShutdownStarted -= OnShutdownStarted;
			_dispatcher.ShutdownStarted += OnShutdownStarted;

			var dateTimeAxis = Timeline.Axis as DateTimeAxis;

			if ( dateTimeAxis == null )
			{
				return;
			}

			// The axis starts out spanning the current selection.
			dateTimeAxis.Minimum = SelectedStart;
			dateTimeAxis.Maximum = SelectedEnd;

			Timeline.Zoombar.ZoomChanged += OnZoomChanged;
		}

		private void OnTimelineUnloaded( object sender, RoutedEventArgs e )
		{
			_dispatcher.ShutdownStarted -= OnShutdownStarted;
			// Detaches the zoombar handler so an unloaded timeline no longer updates the
			// selection.
			Timeline.Zoombar.ZoomChanged -= OnZoomChanged;
		}

		private void OnZoomChanged( object sender, ZoomChangedEventArgs e ) => UpdateZoom();

		/// <summary>
		/// Turns a zoombar move into times: the axis's visible limits become the selection and its
		/// actual limits become the display window, all stamped as UTC.
		/// </summary>
		private void UpdateZoom()
		{
			if ( UpdatingZoom || UpdatingScale )
			{
				return;
			}

			// Skipped until the axis has loaded, since its visible and actual limits are read
			// below.
			if ( !(Timeline.Axis is DateTimeAxis dateTimeAxis) || !dateTimeAxis.IsLoaded )
			{
				return;
			}

			UpdatingZoom = true;

			var start = DateTime.SpecifyKind( dateTimeAxis.VisibleMinimum, DateTimeKind.Utc );
			var end = DateTime.SpecifyKind( dateTimeAxis.VisibleMaximum, DateTimeKind.Utc );

			DisplayStart = DateTime.SpecifyKind( dateTimeAxis.ActualMinimum, DateTimeKind.Utc );
			DisplayEnd = DateTime.SpecifyKind( dateTimeAxis.ActualMaximum, DateTimeKind.Utc );

			// Update the selected start and selected end to match

			SelectedStart = start;
			// These selection writes trigger the selected-time handlers, which return early under
			// UpdatingZoom, while the two-way bindings carry the values to the view model.
			SelectedEnd = end;

			if ( Timeline.Zoombar != null )
			{
				// Copies the zoombar fractions so that RangeStart and RangeEnd match the user's
				// move.
				RangeStart = Timeline.Zoombar.Range.Minimum;
				RangeEnd = Timeline.Zoombar.Range.Maximum;
			}

			UpdatingZoom = false;
		}

		#endregion
	}
}
