/*
 * Keeps a set of editable chart observations and splits them into accepted and rejected lists by
 * each item's IsUsed flag, alongside chart titles and display toggles for a scatter plot.
 * AcceptPosition and RejectPosition set an item's flag, tell the item, rebuild both lists through
 * Update and then raise Updated. Update does its work inside a delegate handed to the application
 * dispatcher's InvokeWithoutBlocking, where it refreshes each item's flag, rebuilds the lists and
 * calls Refresh. Most display toggles raise property-change notifications, while the three titles
 * and ChartForeground are plain auto-properties that raise none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Charts.ViewModels;

namespace ElleVo.Common.Charts.ViewModels
{
    public class MultiScatterPlotViewModel : BindableObject,
        IAcceptReject
    {
        /// <summary>
        /// allItems is the caller's list, kept by reference, and the other two lists are derived
        /// from it; both stay null until Update's delegate first runs.
        /// </summary>
        private IList<EditableChartObservation> allItems;
        private IList<EditableChartObservation> acceptedItems;
        private IList<EditableChartObservation> rejectedItems;

        private bool _isYAxisInverted;

        /// <summary>
        /// allItems must be non-null, because Update enumerates it at the end of construction to
        /// build the accepted and rejected lists.
        /// </summary>
        public MultiScatterPlotViewModel(
            IList<EditableChartObservation> allItems,
            string chartTitle,
            string yAxisTitle,
            string xAxisTitle)
        {
            HorizontalZoomVisible = true;
            VerticalZoomVisible = true;
            this.allItems = allItems;
            ChartTitle = chartTitle;
            YAxisTitle = yAxisTitle;
            XAxisTitle = xAxisTitle;
            Update();
        }

        public bool IsYAxisInverted
        {
            get { return _isYAxisInverted; }
            set
            {
                // Returning on an unchanged value means the notification is raised only on a real
                // change, unlike the other toggles below.
                if (value == _isYAxisInverted)
                    return;
                _isYAxisInverted = value;
                NotifyOfPropertyChange("IsYAxisInverted");
            }
        }

        private void OnUsedChanged(object sender, EventArgs<bool> e)
        {
        }

        public IEnumerable<EditableChartObservation> AllItems
        {
            get
            {
                return allItems;
            }
        }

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

        public string XAxisTitle
        {
            get;
            set;
        }

        private bool horizontalZoomVisible;
        /// <summary>
        /// The setter notifies on every assignment, even when the value is the same.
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

        public Brush ChartForeground { get; set; }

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

        private bool showTitle;
        public bool ShowTitle
        {
            get { return showTitle; }
            set
            {
                showTitle = value;
                NotifyOfPropertyChange("ShowTitle");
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

        /// <summary>
        /// The flag is cleared before Update runs so that the rebuild puts this item in the
        /// rejected list; NotifyUsedChanged passes the new value to the item's own listeners.
        /// </summary>
        public void RejectPosition(EditableChartObservation item)
        {
            item.IsUsed = false;
            item.NotifyUsedChanged(item.IsUsed);
            Update();
            NotifyUpdated();
        }

        /// <summary>
        /// Mirrors RejectPosition, but sets the flag so that the rebuild moves the item into the
        /// accepted list.
        /// </summary>
        public void AcceptPosition(EditableChartObservation item)
        {
            item.IsUsed = true;
            item.NotifyUsedChanged(item.IsUsed);
            Update();
            NotifyUpdated();
        }

        public void Update()
        {
            // The work goes through the current application's dispatcher, so Application.Current
            // must exist when Update is called.
            Application.Current.Dispatcher.InvokeWithoutBlocking(() =>
            {
                foreach (var item in allItems)
                {
                    // Each item refreshes its own IsUsed first, so the split below works from
                    // current flags.
                    item.UpdateUsed();
                }

                // The lists are replaced with new instances rather than changed in place; for
                // example, flags true, false, true give two accepted items and one rejected item.
                this.acceptedItems = allItems.Where(s => s.IsUsed).ToList();
                this.rejectedItems = allItems.Where(s => !s.IsUsed).ToList();

                Refresh();
            });
        }

        /// <summary>
        /// Raised only by AcceptPosition and RejectPosition, not by the constructor's first Update
        /// or by direct calls to Update.
        /// </summary>
        public event EventHandler<EventArgs> Updated;

        private void NotifyUpdated()
        {
            // Copying the delegate into a local means a handler removed between the check and the
            // call cannot leave it null.
            var handler = Updated;
            if (handler != null)
            {
                handler.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
