/*
 * Keeps a time-series chart's observations split into accepted and rejected lists and lets the
 * user move single points between them. The caller's list is held by reference, and Update hands
 * the rebuild to the application dispatcher: each item refreshes its used state, both lists are
 * rebuilt from IsUsed, then Refresh runs. AcceptPosition and RejectPosition set the flag, tell the
 * item, call Update and only then raise Updated. The reference-line values and their Show flags
 * are plain stored values with change notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common.Extensions;
using ElleVo.Common.ViewModel;

namespace ElleVo.Common.Charts.ViewModels
{
    /// <summary>
    /// Observations over time that the user accepts or rejects on the chart (click, or drag a box
    /// with R or A held). Update splits the observations into accepted and rejected lists by their
    /// IsUsed flag. The average, spread and extra value lines are set by the owner; they are not
    /// computed from the points.
    /// </summary>
    public class DataEditingTimeSeriesViewModel : BindableObject,
        IAcceptReject
    {
        /// <summary>
        /// Readonly, so it is never replaced; the accepted and rejected lists are derived only from
        /// it, which makes it the one source of each item's state.
        /// </summary>
        private readonly IList<EditableChartObservation> allItems;
        /// <summary>
        /// Replaced by a new list on each Update rather than edited in place, so a binding gets a
        /// new reference after Refresh.
        /// </summary>
        private IList<EditableChartObservation> acceptedItems;
        private IList<EditableChartObservation> rejectedItems;

        /// <summary>
        /// Zoom controls start visible. Update runs last, once the list and titles are stored, so
        /// the first split uses the caller's list; a null list throws once the queued work
        /// enumerates it.
        /// </summary>
        public DataEditingTimeSeriesViewModel(
            IList<EditableChartObservation> allItems,
            string chartTitle,
            string yAxisTitle)
        {
            HorizontalZoomVisible = true;
            VerticalZoomVisible = true;
            // The caller's list is kept by reference, so items added to it are picked up on the
            // next Update.
            this.allItems = allItems;
            ChartTitle = chartTitle;
            YAxisTitle = yAxisTitle;
            Update();
        }

        /// <summary>
        /// Exposes the caller's list itself, not a copy; after each Update every item in it sits in
        /// exactly one of AcceptedItems and RejectedItems.
        /// </summary>
        public IEnumerable<EditableChartObservation> AllItems
        {
            get
            {
                return allItems;
            }
        }

        /// <summary>
        /// Items whose IsUsed was true when Update last ran; for example five items with two
        /// rejected give three here and two in RejectedItems.
        /// </summary>
        public IEnumerable<EditableChartObservation> AcceptedItems
        {
            get
            {
                return acceptedItems;
            }
        }

        public IEnumerable<EditableChartObservation> RejectedItems
        {
            get
            {
                return rejectedItems;
            }
        }

        public string ChartTitle
        {
            get;
            set;
        }

        public string YAxisTitle
        {
            get;
            set;
        }

        /// <summary>
        /// These plain properties raise no change notification of their own, unlike the flags and
        /// values below.
        /// </summary>
        public Brush ChartForeground { get; set; }

        public double LineThickness { get; set; } = 1;

        public string AdditionalValueTitle { get; set; }

        public Brush AdditionalValueBrush { get; set; }

        public string AverageToolTip { get; set; }

        public string StdDevToolTip { get; set; }

        public string NinetyFiveToolTip { get; set; }

        private bool horizontalZoomVisible;
        /// <summary>
        /// Each setter below raises its notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public bool HorizontalZoomVisible
        {
            get
            {
                return horizontalZoomVisible;
            }
            set
            {
                horizontalZoomVisible = value;
                NotifyOfPropertyChange("HorizontalZoomVisible");
            }
        }

        private bool verticalZoomVisible;
        public bool VerticalZoomVisible
        {
            get
            {
                return verticalZoomVisible;
            }
            set
            {
                verticalZoomVisible = value;
                NotifyOfPropertyChange("VerticalZoomVisible");
            }
        }

        private bool showAverage;
        public bool ShowAverage
        {
            get
            {
                return showAverage;
            }
            set
            {
                showAverage = value;
                NotifyOfPropertyChange("ShowAverage");
            }
        }

        private bool showStdDev;
        public bool ShowStdDev
        {
            get
            {
                return showStdDev;
            }
            set
            {
                showStdDev = value;
                NotifyOfPropertyChange("ShowStdDev");
            }
        }

        private bool showNinetyFive;
        public bool ShowNinetyFive
        {
            get
            {
                return showNinetyFive;
            }
            set
            {
                showNinetyFive = value;
                NotifyOfPropertyChange("ShowNinetyFive");
            }
        }

        private bool showAdditionalValue;
        public bool ShowAdditionalValue
        {
            get
            {
                return showAdditionalValue;
            }
            set
            {
                showAdditionalValue = value;
                NotifyOfPropertyChange("ShowAdditionalValue");
            }
        }

        /// <summary>
        /// Average and the band edges are stored as given; nothing here checks that StdDevLow ≤
        /// Average ≤ StdDevHigh or ties them to StdDev.
        /// </summary>
        private double average;
        public double Average
        {
            get
            {
                return average;
            }
            set
            {
                average = value;
                NotifyOfPropertyChange("Average");
            }
        }

        private double stdDev;
        public double StdDev
        {
            get
            {
                return stdDev;
            }
            set
            {
                stdDev = value;
                NotifyOfPropertyChange("StdDev");
            }
        }

        private double stdDevHigh;
        public double StdDevHigh
        {
            get
            {
                return stdDevHigh;
            }
            set
            {
                stdDevHigh = value;
                NotifyOfPropertyChange("StdDevHigh");
            }
        }

        private double stdDevLow;
        public double StdDevLow
        {
            get
            {
                return stdDevLow;
            }
            set
            {
                stdDevLow = value;
                NotifyOfPropertyChange("StdDevLow");
            }
        }

        private double ninetyFiveHigh;
        public double NinetyFiveHigh
        {
            get
            {
                return ninetyFiveHigh;
            }
            set
            {
                ninetyFiveHigh = value;
                NotifyOfPropertyChange("NinetyFiveHigh");
            }
        }

        private double ninetyFiveLow;
        public double NinetyFiveLow
        {
            get
            {
                return ninetyFiveLow;
            }
            set
            {
                ninetyFiveLow = value;
                NotifyOfPropertyChange("NinetyFiveLow");
            }
        }

        private double additionalValue;
        public double AdditionalValue
        {
            get
            {
                return additionalValue;
            }
            set
            {
                additionalValue = value;
                NotifyOfPropertyChange("AdditionalValue");
            }
        }

        /// <summary>
        /// Update is called before Updated is raised. Rejecting an item that is already rejected
        /// still rebuilds the lists and raises Updated; a null item throws before anything changes.
        /// </summary>
        public void RejectPosition(EditableChartObservation item)
        {
            item.IsUsed = false;
            item.NotifyUsedChanged(item.IsUsed);
            Update();
            NotifyUpdated();
        }

        /// <summary>
        /// Mirror of RejectPosition with IsUsed set to true.
        /// </summary>
        public void AcceptPosition(EditableChartObservation item)
        {
            item.IsUsed = true;
            item.NotifyUsedChanged(item.IsUsed);
            Update();
            NotifyUpdated();
        }

        /// <summary>
        /// Rebuilds the accepted and rejected lists on the application dispatcher, then refreshes
        /// the bindings. Updated is raised only by a click (Accept/RejectPosition), because
        /// listeners call Update on every chart they hold, this one included.
        /// </summary>
        public void Update()
        {
            Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                // Each item refreshes first, so the split below uses IsUsed as it stands after
                // UpdateUsed.
                foreach (var item in allItems)
                {
                    item.UpdateUsed();
                }

                // Two passes over the same list: true goes to accepted, false to rejected, so no
                // item is in both or neither; an empty list gives two empty lists.
                acceptedItems = allItems.Where(s => s.IsUsed).ToList();
                rejectedItems = allItems.Where(s => !s.IsUsed).ToList();

                // Called only after both lists are replaced, so bindings refreshed here read two
                // lists from the same pass.
                Refresh();
            });
        }

        /// <summary>
        /// Handlers run synchronously on the thread that called AcceptPosition or RejectPosition,
        /// with this view model as sender.
        /// </summary>
        public event EventHandler<EventArgs> Updated;

        private void NotifyUpdated()
        {
            // The null-conditional call skips raising when no handler is attached.
            Updated?.Invoke(this, EventArgs.Empty);
        }
    }
}
