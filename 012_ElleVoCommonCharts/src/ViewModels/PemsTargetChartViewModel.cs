/*
 * Holds the settings and plotted points for a chart of target positions, with current and history
 * markers for both filtered and raw data. AddFiltered and AddRaw each put a batch's newest point
 * into their "current" collection and append the whole batch to the matching history, trimmed to
 * HistoryLength. Both also copy the last point's X, Y, Range and Bearing into shared properties,
 * so whichever was called last sets them. Marker colours, sizes, visibility flags and
 * HistoryLength go out through ToXElement and come back through FromXElement. Any value missing on
 * load keeps what the constructor set. Length settings are also exposed as doubles, which are NaN
 * when the Length is invalid.
 */
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;

namespace ElleVo.Common.Charts.ViewModels
{
    public class PemsTargetChartViewModel : BindableObject, IXSerializable
    {
        /// <summary>
        /// Sets the defaults that FromXElement falls back on for any missing element. Range and
        /// Bearing start invalid until the first point arrives. ShowLine = true also sets
        /// LineThickness to 5 through its setter. RawMarkerBrush and RawHistoryMarkerBrush are left
        /// null here.
        /// </summary>
        public PemsTargetChartViewModel()
        {
            FilteredHistory = new BindableCollection<IPemsTargetData>();
            CurrentFiltered = new BindableCollection<IPemsTargetData>();
            RawHistory = new BindableCollection<IPemsTargetData>();
            CurrentRaw = new BindableCollection<IPemsTargetData>();

            ShowRaw = true;
            ShowRawHistory = true;
            ShowFiltHistory = true;
            ShowFilt = true;
            ShowLegend = true;
            ShowLine = true;
            HistoryMarkerSize = 3;
            TargetMarkerSize = 10;
            FilteredMarkerBrush = Brushes.DarkRed;
            FiltHistoryMarkerBrush = Brushes.Yellow;
            LineBrush = Brushes.Tomato;
            HistoryLength = 60;
            Range = Length.Invalid;
            Bearing = Angle.Invalid;
        }

        #region IXSerializable
        /// <summary>
        /// RawMarkerBrush and RawHistoryMarkerBrush get no default in the constructor, so a colour
        /// that is still unset when saving is left out.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            // Element names must match the ones FromXElement reads. The filtered marker colour is
            // stored as TargetMarkerColor and the filtered history colour as HistoryMarkerColor.
            // ShowLegend, ShowLine and the brushes for the line and axes are not written.
            return new XElement(name
                , FilteredMarkerBrush.Color.ToXElement("TargetMarkerColor")
                , RawMarkerBrush?.Color.ToXElement("RawMarkerColor")
                , FiltHistoryMarkerBrush.Color.ToXElement("HistoryMarkerColor")
                , RawHistoryMarkerBrush?.Color.ToXElement("RawHistoryColor")
                , new XElement("TargetMarkerSize", TargetMarkerSize)
                , new XElement("ShowRaw", ShowRaw)
                , new XElement("ShowRawHistory", ShowRawHistory)
                , new XElement("ShowFilt", ShowFilt)
                , new XElement("ShowFiltHistory", ShowFiltHistory)
                , new XElement("ShowDetails", ShowDetails)
                , new XElement("HistoryLength", HistoryLength)
                , new XElement("HistoryMarkerSize", HistoryMarkerSize));
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves every setting unchanged.
            if (element is null)
            {
                return;
            }

            // An absent element casts to a null double?, so the ?? keeps the current value. With
            // no TargetMarkerSize saved, for example, it stays at the constructor's 10.
            TargetMarkerSize = (double?)element.Element("TargetMarkerSize") ?? TargetMarkerSize;
            // Each colour call gets the brush's current colour as its second argument. A new brush
            // is always assigned, even when the element is missing.
            FilteredMarkerBrush = new SolidColorBrush(element.Element("TargetMarkerColor").FromColorString(FilteredMarkerBrush.Color));
            // The raw brushes may still be null, so default(Color) is passed in that case. After
            // this runs, RawMarkerBrush and RawHistoryMarkerBrush are never null, and later
            // ToXElement calls write them.
            RawMarkerBrush = new SolidColorBrush(element.Element("RawMarkerColor").FromColorString(RawMarkerBrush?.Color ?? default(Color)));

            // ShowDetails is read through GetElementValue with its current value as the fallback.
            // The other flags use nullable casts.
            ShowDetails = element.GetElementValue("ShowDetails", ShowDetails);
            HistoryMarkerSize = (double?)element.Element("HistoryMarkerSize") ?? HistoryMarkerSize;
            FiltHistoryMarkerBrush = new SolidColorBrush(element.Element("HistoryMarkerColor").FromColorString(FiltHistoryMarkerBrush.Color));
            RawHistoryMarkerBrush = new SolidColorBrush(element.Element("RawHistoryColor").FromColorString(RawHistoryMarkerBrush?.Color ?? default(Color)));
            HistoryLength = (int?)element.Element("HistoryLength") ?? HistoryLength;
            ShowRaw = (bool?)element.Element("ShowRaw") ?? ShowRaw;
            ShowRawHistory = (bool?)element.Element("ShowRawHistory") ?? ShowRawHistory;
            ShowFilt = (bool?)element.Element("ShowFilt") ?? ShowFilt;
            ShowFiltHistory = (bool?)element.Element("ShowFiltHistory") ?? ShowFiltHistory;
        }
        #endregion

        #region Properties
        public BindableCollection<IPemsTargetData> CurrentFiltered { get; set; }
        public BindableCollection<IPemsTargetData> FilteredHistory { get; set; }
        public BindableCollection<IPemsTargetData> CurrentRaw { get; set; }
        public BindableCollection<IPemsTargetData> RawHistory { get; set; }

        private bool showDetails;
        public bool ShowDetails
        {
            get => showDetails;
            set
            {
                showDetails = value;
                NotifyOfPropertyChange(nameof(ShowDetails));
            }
        }

        private bool showLine;
        /// <summary>
        /// Toggling ShowLine actually hides the line by setting LineThickness to 0, or shows it at
        /// 5. LineThickness raises its own change notification before ShowLine does.
        /// </summary>
        public bool ShowLine
        {
            get => showLine;
            set
            {
                showLine = value;
                if (value)
                {
                    LineThickness = 5;
                }
                else
                {
                    LineThickness = 0;
                }

                NotifyOfPropertyChange(nameof(ShowLine));
            }
        }

        private int lineThickness;
        public int LineThickness
        {
            get => lineThickness;
            set
            {
                lineThickness = value;
                NotifyOfPropertyChange(nameof(LineThickness));
            }
        }

        private bool showRawHistory;
        public bool ShowRawHistory
        {
            get => showRawHistory;
            set
            {
                showRawHistory = value;
                NotifyOfPropertyChange(nameof(ShowRawHistory));
            }
        }

        private bool showRaw;
        public bool ShowRaw
        {
            get => showRaw;
            set
            {
                showRaw = value;
                NotifyOfPropertyChange(nameof(ShowRaw));
            }
        }

        private bool showFiltHistory;
        public bool ShowFiltHistory
        {
            get => showFiltHistory;
            set
            {
                showFiltHistory = value;
                NotifyOfPropertyChange(nameof(ShowFiltHistory));
            }
        }

        private bool showFilt;
        public bool ShowFilt
        {
            get => showFilt;
            set
            {
                showFilt = value;
                NotifyOfPropertyChange(nameof(ShowFilt));
            }
        }

        private bool showLegend;
        public bool ShowLegend
        {
            get => showLegend;
            set
            {
                showLegend = value;
                NotifyOfPropertyChange(nameof(ShowLegend));
            }
        }

        private int historyLength;
        public int HistoryLength
        {
            get => historyLength;
            set
            {
                historyLength = value;
                NotifyOfPropertyChange(nameof(HistoryLength));
            }
        }

        private double historyMarkerSize;
        public double HistoryMarkerSize
        {
            get => historyMarkerSize;
            set
            {
                historyMarkerSize = value;
                NotifyOfPropertyChange(nameof(HistoryMarkerSize));
            }
        }

        private double targetMarkerSize;
        public double TargetMarkerSize
        {
            get => targetMarkerSize;
            set
            {
                targetMarkerSize = value;
                NotifyOfPropertyChange(nameof(TargetMarkerSize));
            }
        }

        private SolidColorBrush lineBrush;
        public SolidColorBrush LineBrush
        {
            get => lineBrush;
            set
            {
                lineBrush = value;
                NotifyOfPropertyChange(nameof(LineBrush));
            }
        }

        private SolidColorBrush filteredMarkerBrush;
        public SolidColorBrush FilteredMarkerBrush
        {
            get => filteredMarkerBrush;
            set
            {
                filteredMarkerBrush = value;
                NotifyOfPropertyChange(nameof(FilteredMarkerBrush));
            }
        }

        private SolidColorBrush rawMarkerBrush;
        public SolidColorBrush RawMarkerBrush
        {
            get => rawMarkerBrush;
            set
            {
                rawMarkerBrush = value;
                NotifyOfPropertyChange(nameof(RawMarkerBrush));
            }
        }

        private SolidColorBrush filtHistoryMarkerBrush;
        public SolidColorBrush FiltHistoryMarkerBrush
        {
            get => filtHistoryMarkerBrush;
            set
            {
                filtHistoryMarkerBrush = value;
                NotifyOfPropertyChange(nameof(FiltHistoryMarkerBrush));
            }
        }

        private SolidColorBrush rawHistoryMarkerBrush;
        public SolidColorBrush RawHistoryMarkerBrush
        {
            get => rawHistoryMarkerBrush;
            set
            {
                rawHistoryMarkerBrush = value;
                NotifyOfPropertyChange(nameof(RawHistoryMarkerBrush));
            }
        }

        private double angleAxisOffset;
        public double AngleAxisOffset
        {
            get => angleAxisOffset;
            set
            {
                angleAxisOffset = value;
                NotifyOfPropertyChange(nameof(AngleAxisOffset));
            }
        }


        private Length maxRange;
        /// <summary>
        /// Setting MaxRange also raises MaxRangeValue, because the chart binds to that double.
        /// </summary>
        public Length MaxRange
        {
            get => maxRange;
            set
            {
                maxRange = value;
                NotifyOfPropertyChange(nameof(MaxRange));
                NotifyOfPropertyChange(nameof(MaxRangeValue));
            }
        }

        /// <summary>
        /// Returns NaN instead of a distance while maxRange is invalid, so a bound axis gets no
        /// usable number until a valid Length is set.
        /// </summary>
        public double MaxRangeValue
        {
            get
            {
                if (!maxRange.IsValid)
                {
                    return double.NaN;
                }

                return maxRange.DistanceValue;
            }
        }

        private Length radiusInterva;
        /// <summary>
        /// Works like MaxRange. The setter raises RadiusIntervalValue as well, and that property
        /// gives NaN while the Length is invalid.
        /// </summary>
        public Length RadiusInterval
        {
            get => radiusInterva;
            set
            {
                radiusInterva = value;
                NotifyOfPropertyChange(nameof(RadiusInterval));
                NotifyOfPropertyChange(nameof(RadiusIntervalValue));
            }
        }
        public double RadiusIntervalValue
        {
            get
            {
                if (!radiusInterva.IsValid)
                {
                    return double.NaN;
                }

                return radiusInterva.DistanceValue;
            }
        }

        private Length range;
        /// <summary>
        /// Raises RangeValue too, because that property is derived from Range.
        /// </summary>
        public Length Range
        {
            get => range;
            set
            {
                range = value;
                NotifyOfPropertyChange(nameof(Range));
                NotifyOfPropertyChange(nameof(RangeValue));
            }
        }

        private Angle bearing;
        /// <summary>
        /// Raises ReverseBearingValue, the derived value the chart reads. A bearing change must
        /// reach it for the plot to update.
        /// </summary>
        public Angle Bearing
        {
            get => bearing;
            set
            {
                bearing = value;
                NotifyOfPropertyChange(nameof(Bearing));
                NotifyOfPropertyChange(nameof(ReverseBearingValue));
            }
        }

        public double RangeValue
        {
            get
            {
                return Range.DistanceValue;
            }
        }

        /// <summary>
        /// Points opposite the current bearing by adding 180° before Normalize. For example, 30°
        /// becomes 210°.
        /// </summary>
        public double ReverseBearingValue
        {
            get
            {
                Angle reverse = Bearing;
                reverse = reverse.Add(Angle.FromDegrees(180));
                reverse = reverse.Normalize();
                return reverse.DecimalDegrees;
            }
        }

        /// <summary>
        /// X and Y take the last point's coordinates in AddFiltered and AddRaw. Their setters raise
        /// no change notification.
        /// </summary>
        public Length X { get; set; }
        public Length Y { get; set; }
        #endregion

        #region Events
        public event EventHandler<EventArgs> SaveChart;
        /// <summary>
        /// Raises SaveChart with this view model as the sender. With no subscribers it does
        /// nothing.
        /// </summary>
        public void TriggerSaveChart()
        {
            SaveChart?.Invoke(this, new EventArgs());
        }
        #endregion

        #region Methods
        /// <summary>
        /// CurrentFiltered is cleared first, so an empty batch leaves no current marker while
        /// FilteredHistory keeps its points. A null list throws from Any. Range and Bearing are set
        /// once per point, so each point raises notifications, and the last point's values remain.
        /// </summary>
        public void AddFiltered(List<IPemsTargetData> newBullsEyeData)
        {
            CurrentFiltered.Clear();

            if (!newBullsEyeData.Any())
            {
                return;
            }

            // Only the batch's last point is shown as the current filtered target. All points,
            // that last one included, also go into the history.
            CurrentFiltered.Add(newBullsEyeData.Last());

            foreach (var hit in newBullsEyeData)
            {
                FilteredHistory.Add(hit);
                X = hit.X;
                Y = hit.Y;
                Range = hit.Range;
                Bearing = hit.Bearing.NormalizePositive();
            }

            // Removes the oldest points until the count is at most HistoryLength. For example,
            // with a limit of 60, 58 stored and a batch of 5, the count reaches 63 and the 3
            // oldest are dropped. A HistoryLength of 0 empties the history.
            if (FilteredHistory.Count() > HistoryLength)
            {
                do
                {
                    FilteredHistory.Remove(FilteredHistory.First());
                }
                while (FilteredHistory.Count() > HistoryLength);
            }
        }

        /// <summary>
        /// Mirrors AddFiltered for CurrentRaw and RawHistory. The shared X, Y, Range and Bearing
        /// are overwritten by whichever of the two methods ran last.
        /// </summary>
        public void AddRaw(List<IPemsTargetData> newBullsEyeData)
        {
            CurrentRaw.Clear();

            if (!newBullsEyeData.Any())
            {
                return;
            }

            CurrentRaw.Add(newBullsEyeData.Last());

            foreach (var hit in newBullsEyeData)
            {
                RawHistory.Add(hit);
                X = hit.X;
                Y = hit.Y;
                Range = hit.Range;
                Bearing = hit.Bearing.NormalizePositive();
            }

            if (RawHistory.Count() > HistoryLength)
            {
                do
                {
                    RawHistory.Remove(RawHistory.First());
                }
                while (RawHistory.Count() > HistoryLength);
            }
        }

        /// <summary>
        /// Empties only the two histories. CurrentFiltered and CurrentRaw keep their single points
        /// until the next Add call clears them.
        /// </summary>
        public void ClearData()
        {
            FilteredHistory.Clear();
            RawHistory.Clear();
        }
        #endregion
    }
}
