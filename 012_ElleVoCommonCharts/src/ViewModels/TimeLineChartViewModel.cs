/*
 * Wraps an ITimeLineChartModel for a timeline view. The display and selection bounds are read from
 * and written to the model directly, while the overall extents given to SetExtents are kept here.
 * Zooming keeps a stack of earlier display windows: ZoomIn saves the current window and narrows
 * the display to the selection, ZoomOut restores the last saved window, and ResetZoom empties the
 * stack and shows the full extents. Each zoom ends by making the selection equal the new display
 * window and then raising Zoomed. The constructor also builds a MultiSeriesViewModel that holds
 * the model's timeline series.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Charts.Models;
using Infragistics.Controls.Timelines;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Commands;
using ICommand = System.Windows.Input.ICommand;

#endregion

namespace ElleVo.Common.Charts.ViewModels
{
    public class TimeLineChartViewModel : BindableObject
    {
        #region Construction

        public TimeLineChartViewModel(ITimeLineChartModel model)
        {
            this.model = model;

            zoomStack = new Stack<TimePeriod>();

            MultiSeriesVm = new MultiSeriesViewModel
            {
                ShowCrossHair = true,
                ShowLegend = false
            };

            // The model's series is added once here; replacing model.TimeLineChartSeries later
            // does not update SeriesSource.
            MultiSeriesVm.SeriesSource.Add(model.TimeLineChartSeries);
        }
        #endregion

        #region Properties

        public MultiSeriesViewModel MultiSeriesVm
        {
            get;
            private set;
        }

        // Has to be non-nullable since there is no nullable mapping between xaml and .NET
        private bool isEnabled;
        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                if (value == isEnabled) return;

                isEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        private bool showCurrentTimePosition;
        public bool ShowCurrentTimePosition
        {
            get => showCurrentTimePosition;
            set
            {
                if (value == showCurrentTimePosition) return;

                showCurrentTimePosition = value;
                RaisePropertyChanged(nameof(ShowCurrentTimePosition));
            }
        }

        private double currentTimePosition;
        public double CurrentTimePosition
        {
            get => currentTimePosition;
            set
            {
                // double.Epsilon is the smallest positive double, so only an exact repeat is
                // skipped. A NaN value fails the comparison and always notifies.
                if (Math.Abs(value - currentTimePosition) < double.Epsilon) return;
                
                currentTimePosition = value;
                RaisePropertyChanged(nameof(CurrentTimePosition));
            }
        }

        private readonly ITimeLineChartModel model;

        private DateTime minimum;
        /// <summary>
        /// Spelled Minumum, and NotifyOfPropertyChange uses the same string, so bindings must use
        /// this spelling.
        /// </summary>
        public DateTime Minumum
        {
            get => minimum;
            private set
            {
                minimum = value;
                NotifyOfPropertyChange("Minumum");
            }
        }

        private DateTime maximum;
        public DateTime Maximum
        {
            get => maximum;
            private set
            {
                maximum = value;
                NotifyOfPropertyChange("Maximum");
            }
        }

        public DateTime DisplayStart
        {
            get => model.DisplayStart;

            set
            {
                // The value is kept only in the model and this class holds no copy, so a change
                // made on the model directly raises no notification here.
                if (value == model.DisplayStart) return;

                model.DisplayStart = value;
                RaisePropertyChanged(nameof(DisplayStart));
            }
        }

        public DateTime DisplayEnd
        {
            get => model.DisplayEnd;

            set
            {
                if (value == model.DisplayEnd) return;

                model.DisplayEnd = value;
                RaisePropertyChanged(nameof(DisplayEnd));
            }
        }

        public DateTime SelectedStart
        {
            get => model.SelectedStart;

            set
            {
                if (value == model.SelectedStart) return;

                model.SelectedStart = value;
                RaisePropertyChanged(nameof(SelectedStart));
            }
        }

        public DateTime SelectedEnd
        {
            get => model.SelectedEnd;

            set
            {
                if (value == model.SelectedEnd) return;

                model.SelectedEnd = value;
                RaisePropertyChanged(nameof(SelectedEnd));
            }
        }

        #endregion

        public IEnumerable<DateTimeEntry> Entries
        {
            get
            {
                // Yields a single entry that spans the whole extent. Before SetExtents runs, both
                // bounds are DateTime.MinValue and Duration is zero. Nothing is raised for Entries
                // when SetExtents changes the bounds.
                yield return new DateTimeEntry { Time = Minumum, Duration = Maximum - Minumum };
            }
        }

        public event EventHandler SelectionChanged;
        private void NotifySelectionChanged()
        {
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        #region ZoomIn / ZoomOut

        public event EventHandler Zoomed;

        private DelegateCommand zoomInCommand;
        private DelegateCommand zoomOutCommand;
        private DelegateCommand resetZoomCommand;

        private readonly Stack<TimePeriod> zoomStack;

        public ICommand ZoomInCommand
        {
            // Each command is created on first access and reused after that.
            get { return zoomInCommand ?? (zoomInCommand = new DelegateCommand(ZoomIn, CanZoomIn)); }
        }

        public ICommand ZoomOutCommand
        {
            get { return zoomOutCommand ?? (zoomOutCommand = new DelegateCommand(ZoomOut, CanZoomOut)); }
        }

        public ICommand ResetZoomCommand
        {
            get { return resetZoomCommand ?? (resetZoomCommand = new DelegateCommand(ResetZoom, CanResetZoom)); }
        }

        #endregion

        /// <summary>
        /// Only stores the bounds; the display window does not move until ResetZoom runs.
        /// </summary>
        public void SetExtents(DateTime min, DateTime max)
        {
            Maximum = max;
            Minumum = min;
        }

        public void ZoomIn()
        {
            // The push must come before the display is overwritten, so the window to return to is
            // kept. Example: a display of 00:00–24:00 with a selection of 06:00–12:00 pushes
            // 00:00–24:00 and shows 06:00–12:00. Zooming again on 08:00–09:00 pushes 06:00–12:00,
            // and ZoomOut then restores 06:00–12:00.
            zoomStack.Push(new TimePeriod(DisplayStart, DisplayEnd, null, null));
            DisplayStart = SelectedStart;
            DisplayEnd = SelectedEnd;

            // The selection is reset to cover the whole new window. CanZoomIn is always true, so a
            // second ZoomIn without a new selection pushes an identical window.
            SelectedStart = DisplayStart;
            SelectedEnd = DisplayEnd;

            Zoomed?.Invoke(this, EventArgs.Empty);
        }

        public bool CanZoomIn()
        {
            return true;
        }

        public void ZoomOut()
        {
            // Stack.Pop throws InvalidOperationException on an empty stack. The command guards
            // this with CanZoomOut, but a direct call has to check first.
            var prev = zoomStack.Pop();

            DisplayStart = prev.Start;
            DisplayEnd = prev.End;

            SelectedStart = DisplayStart;
            SelectedEnd = DisplayEnd;

            Zoomed?.Invoke(this, EventArgs.Empty);
        }

        public bool CanZoomOut()
        {
            return zoomStack.Any();
        }

        public void ResetZoom()
        {
            zoomStack.Clear();
            DisplayStart = Minumum;
            DisplayEnd = Maximum;
            SelectedStart = DisplayStart;
            SelectedEnd = DisplayEnd;

            Zoomed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reset is offered only after at least one ZoomIn, even if the display differs from the
        /// extents for some other reason.
        /// </summary>
        public bool CanResetZoom()
        {
            return zoomStack.Any();
        }
    }
}
