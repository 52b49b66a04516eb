/*
 * Keeps a display window and a selection window on a timeline, both stored in the injected model,
 * plus the overall span of the model's sessions. The zoom commands work through a stack of earlier
 * display windows. Zooming in pushes the current window and makes the selection the new window,
 * zooming out pops the last window, and resetting empties the stack and returns to the full span.
 * After each of these the selection is reset to the whole new window and Zoomed is raised. Every
 * setter raises a property change only when the value differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common.Commands;
using ElleVo.Common.Time;
using Microsoft.Extensions.Logging;

namespace ElleVo.NavViewCore.DataTimeSelection.ViewModels
{
    /// <summary>
    /// Use this class to monitor a time range, usually of sensor's transactions
    /// </summary>
    public class DataTimeSelectorViewModel : Screen
    {
        /// <summary>
        /// Earliest session start and latest session end; both stay at DateTime.MinValue when the
        /// model has no sessions.
        /// </summary>
        public DateTime Minumum { get; private set; }

        public DateTime Maximum { get; private set; }

	    public DateTime DisplayStart
	    {
		    get => model.DisplayStart;
		    set
			{
				if(value == model.DisplayStart) return;

				model.DisplayStart = value;
				
				NotifyOfPropertyChange();
		    }
	    }

		public DateTime DisplayEnd
	    {
		    get => model.DisplayEnd;
		    set
			{
				if(value == model.DisplayEnd) return;

				model.DisplayEnd = value;
				
				NotifyOfPropertyChange();
		    }
	    }

	    public DateTime SelectedStart
		{
			get => model.SelectedStart;
			set
			{
				if( value == model.SelectedStart ) return;

				model.SelectedStart = value;

				NotifyOfPropertyChange();
			}
		}

		public string StartUtcLocalToolTip => "Select the start time (" + DateTimePreferences.DateTimeKindDisplay + " time)";

		public DateTime SelectedEnd
		{
			get => model.SelectedEnd;
			set
			{
				if( value == model.SelectedEnd ) return;

				model.SelectedEnd = value;

				NotifyOfPropertyChange();
			}
		}

		public string EndUtcLocalToolTip => "Select the end time (" + DateTimePreferences.DateTimeKindDisplay + " time)";

		public bool IsEnabled
		{
			get => isEnabled;
			set
			{
				if( value == isEnabled ) return;
				
				isEnabled = value;
				
				NotifyOfPropertyChange();
			}
		}

		public bool ShowCurrentTimePosition
		{
			get => showCurrentTimePosition;
			set
			{
				if( value == showCurrentTimePosition ) return;
				
				showCurrentTimePosition = value;
				
				NotifyOfPropertyChange();
			}
		}

		public double CurrentTimePosition
		{
			get => currentTimePosition;
			set
			{
				// Skips only when the difference is under double.Epsilon, the smallest positive
				// double, so in practice only an identical value is ignored.
				if( Math.Abs( value - currentTimePosition ) < double.Epsilon ) return;
				
				currentTimePosition = value;
				
				NotifyOfPropertyChange();
			}
		}

		/// <summary>
		/// Filled once in the constructor as a materialized list, so later enumerations do not
		/// query the model again.
		/// </summary>
		public IEnumerable<TimePeriod> Sessions { get; private set; }

		readonly IDataTimeSelectorModel model;

		bool isEnabled;

        bool showCurrentTimePosition;

        double currentTimePosition;

        /// <summary>
        /// CanZoomOut and CanResetZoom are enabled exactly while this holds an entry.
        /// </summary>
        Stack<TimePeriod> zoomStack;

        readonly ILogger _logger;

		public DataTimeSelectorViewModel(
            IDataTimeSelectorModel model,
            ILogger logger )
        {
            this.IsEnabled = true;
            
            this.model = model;
            _logger = logger;

            this.zoomStack = new Stack<TimePeriod>();

            var sessions = model
                .GetSessions()
                .ToList();

            this.Sessions = sessions;

            // The model's previous windows are captured before the assignments below overwrite
            // them with the full session span.
            var displayStart = model.DisplayStart;
            var displayEnd = model.DisplayEnd;
            var selectedStart = model.SelectedStart;
            var selectedEnd = model.SelectedEnd;

            // With no sessions the model's windows are left as they were and no zoom state is
            // built.
            if ( !sessions.Any() ) return;

            this.Minumum = sessions
                .OrderBy( s => s.Start )
                .First()
                .Start;

            this.Maximum = sessions
                .OrderByDescending( s => s.End )
                .First()
                .End;

	        this.DisplayStart = Minumum;
	        this.DisplayEnd = Maximum;

	        SelectedStart = DisplayStart;
	        SelectedEnd = DisplayEnd;

	        // DateTime.MinValue in any of the four saved values counts as never set, so the view
	        // stays at the full span with nothing on the zoom stack.
	        if ( displayStart == DateTime.MinValue ||
	             displayEnd == DateTime.MinValue ||
	             selectedStart == DateTime.MinValue ||
	             selectedEnd == DateTime.MinValue )
	        {
		        return;
	        }

	        // Rebuilds the saved zoom. Example: sessions 00:00-10:00, saved display 02:00-06:00,
	        // saved selection 03:00-04:00. Selecting 02:00-06:00 and zooming in pushes 00:00-10:00
	        // and shows 02:00-06:00. The saved selection is then put back, so one zoom-out returns
	        // to the full span.
	        SelectedStart = displayStart;
	        SelectedEnd = displayEnd;

	        // Completes synchronously on this thread before the following assignments; faults
	        // are only logged.
	        ZoomIn()
		        .ContinueWith( t => {
			        if ( t.IsFaulted )
			        {
				        _logger.LogError(
					        t.Exception?.InnerException, "Error zooming on Data Time Selector" );
			        }
		        } );

	        SelectedStart = selectedStart;
	        SelectedEnd = selectedEnd;
        }

        #region Private Methods

        /// <summary>
        /// Zoom into a given range
        /// </summary>
        private async Task ZoomIn()
        {
	        // CanZoomIn is always true, so zooming while the selection equals the display pushes a
	        // window identical to the current one.
	        zoomStack.Push( new TimePeriod( DisplayStart, DisplayEnd ) );
			
	        DisplayStart = SelectedStart;
	        DisplayEnd = SelectedEnd;
			
			// Reset the selected from and to
			
			SelectedStart = DisplayStart;
	        SelectedEnd = DisplayEnd;

	        // Raised after all four window properties are set, so handlers read the final values.
	        Zoomed?.Invoke( this, EventArgs.Empty );

	        await Task.CompletedTask;
        }

        private bool CanZoomIn() => true;

        private async Task ZoomOut()
        {
	        // Relies on CanZoomOut; Stack.Pop throws InvalidOperationException on an empty stack.
	        var lastRange = zoomStack.Pop();
			
	        DisplayStart = lastRange.Start;
	        DisplayEnd = lastRange.End;

	        // Reset the selected from and to
			
	        SelectedStart = DisplayStart;
	        SelectedEnd = DisplayEnd;

	        Zoomed?.Invoke( this, EventArgs.Empty );

	        await Task.CompletedTask;
        }

        private bool CanZoomOut() => zoomStack.Any();

        private async Task ResetZoom()
        {
	        zoomStack.Clear();

	        // Returns to Minumum and Maximum as computed in the constructor; the session list is
	        // not read again.
	        DisplayStart = Minumum;
	        DisplayEnd = Maximum;
			
	        SelectedStart = DisplayStart;
	        SelectedEnd = DisplayEnd;

	        Zoomed?.Invoke( this, EventArgs.Empty );

	        await Task.CompletedTask;
        }

        private bool CanResetZoom() => zoomStack.Any();
        
        #endregion

        #region Commands

        AsyncDelegateCommand zoomInCommand;

        AsyncDelegateCommand zoomOutCommand;

        AsyncDelegateCommand resetZoomCommand;

        public ICommand ZoomInCommand
        {
            get
            {
                // The command is created on first access, and the same instance is returned
                // afterwards.
                return this.zoomInCommand ??
                    ( this.zoomInCommand = new AsyncDelegateCommand(
                        this.ZoomIn,
                        this.CanZoomIn ) );
            }
        }

        public ICommand ZoomOutCommand
        {
            get
            {
                return this.zoomOutCommand ??
                    ( this.zoomOutCommand = new AsyncDelegateCommand(
                        this.ZoomOut,
                        this.CanZoomOut ) );
            }
        }

        public ICommand ResetZoomCommand
        {
            get
            {
                return this.resetZoomCommand ??
                    ( this.resetZoomCommand = new AsyncDelegateCommand(
                        this.ResetZoom,
                        this.CanResetZoom ) );
            }
        }

        #endregion

        #region Events

        public event EventHandler Zoomed;

        #endregion
    }
}
