/*
 * Holds the state shown by a guidance-tracking chart: a target collection, a rolling history of
 * tracking points, the latest readings (ranges, angles, made-good speeds and times), and display
 * options such as marker sizes, brushes and line visibility. AddToData is the path for new
 * readings. On the WPF dispatcher it swaps the current target point and appends to a trimmed
 * history. It then copies the reading's values into the bindable properties. ClearData returns the
 * collections and the main readings to their startup state, while ToXElement and FromXElement
 * persist only the marker, history and details settings. DeployedTimes and DeployedTime describe
 * time windows that timestamps are tested against.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.Common.Charts.ViewModels
{
    public class GuidanceTrackingViewModel : BindableObject,  IXSerializable
    {
        public GuidanceTrackingViewModel()
        {
            TargetItems = new ObservableCollection<IGuidanceTrackingData>();
            HistoryItems = new ObservableCollection<IGuidanceTrackingData>();
            ShowHistory = true;
            ShowLegend = false;
            // Setting ShowLine to true here also sets LineThickness to 5 through its setter.
            ShowLine = true;
            HistoryMarkerSize = 4;
            TargetMarkerSize = 8;
            TargetMarkerBrush = Brushes.DarkRed;
            HistoryMarkerBrush = Brushes.Yellow;
            LineBrush = Brushes.Tomato;
            HistoryLength = 30;
            // TargetItems starts with one placeholder point at zero range that is not flagged as a
            // target; AddToData relies on this entry staying at index 0, because it only removes
            // the last item once the collection holds more than one.
            TargetItems.Add(new GuidanceTrackingData { Bearing = Angle.Empty, Azimuth = Angle.Empty, GridRange = Length.FromDistance(0), TrueRange = Length.FromDistance(0), IsTarget = false });
            // Readings start as Invalid, so DisplayString returns an empty string until the first
            // AddToData supplies a valid TrueRange.
            GridRange = Length.Invalid;
            TrueRange = Length.Invalid;
            Bearing = Angle.Invalid;
            Azimuth = Angle.Invalid;
            Vmg = Speed.Invalid;
            Cmg = Angle.Invalid;
        }


        /// <summary>
        /// Writes only the target and history marker settings, ShowHistory, ShowDetails and
        /// HistoryLength; ShowLine, ShowLegend, LineBrush and the readings are not saved.
        /// </summary>
        public XElement ToXElement(XName name)
        {      
             return new XElement(name,new XElement("TargetMarkerColor", TargetMarkerBrush.Color.ToColorString()), 
                 new XElement("TargetMarkerSize", TargetMarkerSize), 
                 new XElement("ShowHistory", ShowHistory), 
                 new XElement("ShowDetails", ShowDetails), 
                 new XElement("HistoryLength", HistoryLength), 
                 new XElement("HistoryMarkerColor", HistoryMarkerBrush.Color.ToColorString()), 
                 new XElement("HistoryMarkerSize", HistoryMarkerSize));
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves every setting unchanged.
            if (element == null)
            {
                return;
            }
            // Casting a missing XElement to double? yields null, so the ?? keeps the current size;
            // HistoryMarkerSize and HistoryLength use the same pattern.
            TargetMarkerSize = (double?) element.Element("TargetMarkerSize") ?? TargetMarkerSize;
            // A new SolidColorBrush is built each time and assigned through the property, so the
            // setter raises the change notification; the current colour is passed as the second
            // argument.
            TargetMarkerBrush = new SolidColorBrush(ColorExtensions.FromColorString(element.Element("TargetMarkerColor"), TargetMarkerBrush.Color));
            ShowHistory = element.GetElementValue("ShowHistory", ShowHistory);
            ShowDetails = element.GetElementValue("ShowDetails", ShowDetails);
            HistoryMarkerSize = (double?) element.Element("HistoryMarkerSize") ?? HistoryMarkerSize;
            HistoryMarkerBrush = new SolidColorBrush(ColorExtensions.FromColorString(element.Element("HistoryMarkerColor"), HistoryMarkerBrush.Color));
            HistoryLength = (int?) element.Element("HistoryLength") ?? HistoryLength;

        }

        /// <summary>
        /// Holds the placeholder at index 0 and, after the first AddToData, the newest target as
        /// the second item.
        /// </summary>
        public ObservableCollection<IGuidanceTrackingData> TargetItems { get; set; }
        /// <summary>
        /// Ordered oldest first; AddToData trims it to HistoryLength and rescales every item's
        /// Vintage.
        /// </summary>
        public ObservableCollection<IGuidanceTrackingData> HistoryItems { get; set; }
      
        private bool showDetails;
        public bool ShowDetails
        {
            get { return showDetails; }
            set
            {
                showDetails = value;
                NotifyOfPropertyChange("ShowDetails");
            }
        }

        private bool showLine;
        public bool ShowLine
        {
            get { return showLine; }
            set
            {
                showLine = value;
                // ShowLine drives LineThickness: 5 when shown, 0 when hidden. Setting
                // LineThickness directly afterwards overrides the thickness without changing
                // ShowLine.
                if(value)
                    LineThickness =5;
                else
                    LineThickness = 0;
                NotifyOfPropertyChange("ShowLine");
            }
        }

        private int lineThickness;
        public int LineThickness
        {
            get { return lineThickness; }
            set
            {
                lineThickness = value;
                NotifyOfPropertyChange("LineThickness");
            }
        }

        private bool showHistory;
        public bool ShowHistory
        {
            get { return showHistory; }
            set
            {
                showHistory = value;
                NotifyOfPropertyChange("ShowHistory");
            }
        }

        private bool showLegend;
        public bool ShowLegend
        {
            get { return showLegend; }
            set
            {
                showLegend = value;
                NotifyOfPropertyChange("ShowLegend");
            }
        }

        /// <summary>
        /// Only read when AddToData next runs, so lowering it does not shorten HistoryItems until
        /// the next reading arrives.
        /// </summary>
        private int historyLength;
        public int HistoryLength
        {
            get { return historyLength; }
            set
            {
                historyLength = value;
                NotifyOfPropertyChange("HistoryLength");
            }
        }

        private double historyMarkerSize;
        public double HistoryMarkerSize
        {
            get { return historyMarkerSize; }
            set
            {
                historyMarkerSize = value;
                NotifyOfPropertyChange("HistoryMarkerSize");
            }
        }

        private double targetMarkerSize;
        public double TargetMarkerSize
        {
            get { return targetMarkerSize; }
            set
            {
                targetMarkerSize = value;
                NotifyOfPropertyChange("TargetMarkerSize");
            }
        }

        private SolidColorBrush lineBrush;
        public SolidColorBrush LineBrush
        {
            get { return lineBrush; }
            set
            {
                lineBrush = value;
                NotifyOfPropertyChange("LineBrush");
            }
        }

        private SolidColorBrush targetMarkerBrush;
        public SolidColorBrush TargetMarkerBrush
        {
            get { return targetMarkerBrush; }
            set
            {
                targetMarkerBrush = value;
                NotifyOfPropertyChange("TargetMarkerBrush");
            }
        }

        private SolidColorBrush historyMarkerBrush;
        public SolidColorBrush HistoryMarkerBrush
        {
            get { return historyMarkerBrush; }
            set
            {
                historyMarkerBrush = value;
                NotifyOfPropertyChange("HistoryMarkerBrush");
            }
        }

        private double angleAxisOffset;
        public double AngleAxisOffset
        {
            get { return angleAxisOffset; }
            set
            {
                angleAxisOffset = value;
                NotifyOfPropertyChange("AngleAxisOffset");
            }
        }

        private Length gridRange;
        public Length GridRange
        {
            get { return gridRange; }
            set
            {
                gridRange = value;
                NotifyOfPropertyChange("GridRange");
            }
        }

        private Length trueRange;
        public Length TrueRange
        {
            get { return trueRange; }
            set
            {
                trueRange = value;
                NotifyOfPropertyChange("TrueRange");
            }
        }

        private Angle bearing;
        public Angle Bearing
        {
            get { return bearing; }
            set
            {
                bearing = value;
                NotifyOfPropertyChange("Bearing");
            }
        }

        private Angle azimuth;
        public Angle Azimuth
        {
            get { return azimuth; }
            set
            {
                azimuth = value;
                NotifyOfPropertyChange("Azimuth");
            }
        }

        private Speed vmg;
        public Speed Vmg
        {
            get { return vmg; }
            set
            {
                vmg = value;
                NotifyOfPropertyChange("Vmg");
            }
        }

        private Angle cmg;
        public Angle Cmg
        {
            get { return cmg; }
            set
            {
                cmg = value;
                NotifyOfPropertyChange("Cmg");
            }
        }

        private Speed horzVmg;
        public Speed HorzVmg
        {
            get { return horzVmg; }
            set
            {
                horzVmg = value;
                NotifyOfPropertyChange("HorzVmg");
            }
        }

        private Speed residualVmg;
        public Speed ResidualVmg
        {
            get { return residualVmg; }
            set
            {
                residualVmg = value;
                NotifyOfPropertyChange("ResidualVmg");
            }
        }

        private Speed vertVmg;
        public Speed VertVmg
        {
            get { return vertVmg; }
            set
            {
                vertVmg = value;
                NotifyOfPropertyChange("VertVmg");
            }
        }

        private DateTime? toi;
        public DateTime? Toi
        {
            get { return toi; }
            set
            {
                toi = value;
                NotifyOfPropertyChange("Toi");
            }
        }

        private TimeSpan? tti;
        public TimeSpan? Tti
        {
            get { return tti; }
            set
            {
                tti = value;
                NotifyOfPropertyChange("Tti");
            }
        }

        /// <summary>
        /// Computed from TrueRange, Azimuth and Cmg with no backing field, so it raises no change
        /// notice by itself; AddToData and ClearData raise one for it explicitly. An invalid
        /// TrueRange gives an empty string.
        /// </summary>
        public string DisplayString
        {
            get
            {
                if (!TrueRange.IsValid) return string.Empty;
                return $"To Go: {TrueRange.ToDistanceString()} @ {Azimuth.ToDisplayAngleString()}T\tCMG:{Cmg.ToDisplayAngleString()}T";
            }
        }

        public event EventHandler<EventArgs> SaveChart;
        public void TriggerSaveChart()
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot leave Invoke running on null.
            var temp = SaveChart;
            temp?.Invoke(this,new EventArgs());
        }

        public void AddToData(IGuidanceTrackingData newBullsEyeData)
        {
            // Dispatcher.Invoke blocks until the collection edits finish, so the collections are
            // updated before the scalar properties below are set on the calling thread.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // A count above 1 means a previous target sits after the placeholder; removing it
                // leaves just the placeholder and the newest target. On the first call the count
                // is 1 and nothing is removed.
                if (TargetItems.Count > 1)
                    TargetItems.Remove(TargetItems.Last());
                // The same object goes into both collections, so the IsTarget flag set here is
                // also seen on its history entry.
                newBullsEyeData.IsTarget = true;
                TargetItems.Add(newBullsEyeData);
                HistoryItems.Add(newBullsEyeData);
                // Drops entries from the front, the oldest first, until the count fits: with
                // HistoryLength 30 and 31 items, one is removed.
                if (HistoryItems.Count > HistoryLength)
                    do
                        HistoryItems.Remove(HistoryItems.First());
                    while (HistoryItems.Count > HistoryLength);
                // Vintage rises with position, reaching 1 at the newest item. With 4 items the
                // values are 0.25, 0.5, 0.75 and 1.0. Every item is recomputed because n changes
                // as items are added or trimmed.
                for (int n = HistoryItems.Count, i = 0; i < n; i++)
                    HistoryItems[i].Vintage = (i + 1.0) / n;
            });
            Tti = newBullsEyeData.Tti;
            Toi = newBullsEyeData.Toi;
            Vmg = newBullsEyeData.Vmg;
            VertVmg = newBullsEyeData.VertVmg;
            HorzVmg = newBullsEyeData.HorzVmg;
            ResidualVmg = newBullsEyeData.ResidualVmg;
            GridRange = newBullsEyeData.GridRange;
            TrueRange = newBullsEyeData.TrueRange;
            Bearing = newBullsEyeData.Bearing;
            Azimuth = newBullsEyeData.Azimuth;
            Cmg = newBullsEyeData.Cmg;
            // Raised last so the text is built from TrueRange, Azimuth and Cmg already updated
            // above.
            NotifyOfPropertyChange("DisplayString");
        }

        public void ClearData()
        {
            // Unlike AddToData, the scalar resets also run inside the dispatcher call. Azimuth,
            // the three other VMG components, Tti and Toi keep their last values; DisplayString
            // still comes out empty because TrueRange becomes invalid.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                TargetItems.Clear();
                HistoryItems.Clear();
                // Restores the same placeholder the constructor adds, so the next AddToData again
                // finds a count of 1 and keeps it.
                TargetItems.Add(new GuidanceTrackingData { Bearing = Angle.Empty, Azimuth = Angle.Empty, GridRange = Length.FromDistance(0), TrueRange = Length.FromDistance(0), IsTarget = false });
                Vmg = Speed.Invalid;
                GridRange = Length.Invalid;
                TrueRange = Length.Invalid;
                Bearing = Angle.Invalid;
                Cmg = Angle.Invalid;
                NotifyOfPropertyChange("DisplayString");
            });
        }
    }
    /// <summary>
    /// A named list of deployment windows, with a brush for drawing them.
    /// </summary>
    public class DeployedTimes : List<DeployedTime>
    {
        public string Name { get; set; }
        public System.Windows.Media.Brush Brush { get; set; }
        /// <summary>
        /// True when any window contains the time, with both ends inclusive; an empty list gives
        /// false. Overlapping windows are fine, since each is checked on its own.
        /// </summary>
        public bool IsDeployed(DateTime time)
        {
            return this.Any(s => s.StartTime <= time && s.EndTime >= time);
        }
    }

    public class DeployedTime
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public double Offset { get; set; }
    }
}
