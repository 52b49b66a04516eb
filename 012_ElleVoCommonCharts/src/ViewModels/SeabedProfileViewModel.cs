/*
 * Holds the view-model data behind a seabed profile chart: named profile lines with optional error
 * bands, route nodes placed by distance along the route and by depth, and hazards with formatted
 * position texts. SeabedProfileViewModel owns the three collections, builds the axis labels and
 * keeps at most one hazard highlighted by recolouring it. ReportDataViewModel and
 * RouteNodeViewModel each receive a distance unit when constructed and use it when their text and
 * distance properties are read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Common.Charts.ViewModels
{
    /// <summary>
    /// A plain data holder with no change notification, so it is expected to be filled in before it
    /// is added to SeabedProfiles.
    /// </summary>
    public class SeabedProfile
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public SolidColorBrush Brush { get; set; }
        public IList<Point> Profile { get; set; }
        public IList<Point> ErrorBandProfile { get; set; }
        /// <summary>
        /// The file does not show how ErrorPercentage relates to ErrorBandProfile.
        /// </summary>
        public double ErrorPercentage { get; set; }
    }

    public class SeabedProfileViewModel : BindableObject
    {
        public SeabedProfileViewModel(LengthUnit displayDistanceUnit)
        {
            RouteNodes = new ObservableCollection<RouteNodeViewModel>();
            SeabedProfiles = new ObservableCollection<SeabedProfile>();
            Hazards = new ObservableCollection<ReportDataViewModel>();

            this.Color = Brushes.Yellow;
            this.HighlightColor = Brushes.Red;
            // -1 means no hazard is highlighted yet, so the first HighlightHazard call has nothing
            // to restore unless a hazard has Id -1.
            this.lastSelectedId = -1;

            this.ShowLegend = true;

            // The same reset is public so callers can restore the default brushes later.
            DefaultBrushes();

            // An auto-property without notification, read fresh by XAxisLabel and AddRouteNode.
            // Changing it later does not update existing route nodes or hazards.
            this.SelectedDistanceUnit = displayDistanceUnit;
        }
        public void DefaultBrushes()
        {
            this.BackgroundBrush = Brushes.Transparent;
            this.ForegroundBrush = Brushes.DarkGray;
        }

        public ObservableCollection<RouteNodeViewModel> RouteNodes { get; private set; }

        public ObservableCollection<SeabedProfile> SeabedProfiles { get; private set; }

        private int lastSelectedId;

        private ObservableCollection<ReportDataViewModel> hazards;

        public ObservableCollection<ReportDataViewModel> Hazards
        {
            get => hazards;
            set
            {
                hazards = value;
                OnPropertyChanged("Hazards");
            }
        }

        public LengthUnit SelectedDistanceUnit { get; set; }

        public string XAxisLabel => string.Format("Distance ({0})", LengthUnits.GetSymbol(SelectedDistanceUnit));

        public string YAxisLabel => string.Format("Depth ({0})", Length.ElevationUnit.Symbol);

        public Brush Color { get; set; }
        public Brush HighlightColor { get; set; }

        private Brush backgroundBrush;
        public Brush BackgroundBrush
        {
            get
            {
                return backgroundBrush;
            }
            set
            {
                backgroundBrush = value;
                NotifyOfPropertyChange("BackgroundBrush");
            }
        }

        private Brush foregroundBrush;
        public Brush ForegroundBrush
        {
            get
            {
                return foregroundBrush;
            }
            set
            {
                foregroundBrush = value;
                NotifyOfPropertyChange("ForegroundBrush");
            }
        }

        public bool ShowLegend { get; set; }

        public void HighlightHazard(int id)
        {
            // The previously highlighted hazard, if still present, is reset to the normal colour
            // first, so only one hazard stays highlighted.
            var h = this.Hazards.FirstOrDefault(i => i.Id == lastSelectedId);
            if (h != null)
                h.Color = Color;

            var h2 = this.Hazards.FirstOrDefault(i => i.Id == id);
            if (h2 != null)
            {
                h2.Color = HighlightColor;
                // lastSelectedId moves only when the new id is found, so an unknown id clears the
                // old highlight while keeping the old id remembered.
                lastSelectedId = id;
            }
        }

        public void AddRouteNode(string name, Point point, double verticalAccuarcy)
        {
            // The vertical error is proportional to the node's Y value; for example, Y of 50 with
            // an accuracy of 0.02 gives 1.
            RouteNodes.Add(new RouteNodeViewModel(name, point, SelectedDistanceUnit) { VerticalError = point.Y * verticalAccuarcy });
        }
    }

    public class ReportDataViewModel : BindableObject
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public string TypeName { get; set; }
        public Projected2D Projected2D { get; set; }
        public Length Depth { get; set; }
        public Length Altitude { get; set; }
        public Length AlongRoute { get; set; }
        public Length AlongSegment { get; set; }
        public Length OffSegment { get; set; }
        public int SegmentNo { get; set; }
        public string StartSegmentName { get; set; }
        public string AdjacentSegmentName { get; set; }
        public string AdjacentSegment { get; set; }
        /// <summary>
        /// Depth is exposed as its elevation value for plotting on the depth axis.
        /// </summary>
        public double DepthD => Depth.ElevationValue;

        public double AlongRouteD
        {
            get
            {
                Length d = AlongRoute;
                // The stored length is converted to the selected unit each time it is read, so the
                // numeric position follows the current unit.
                d = d.ToUnitType(SelectedDistanceUnit);
                return d.Value;
            }
        }

        public double VerticalErrorPercentage { get; set; }

        public string NameStr => string.Format("{0} {1}", TypeName, Name);
        public string IdStr => string.Format("Hazard No: {0}", Id);

        public string AlongRouteStr
        {
            get
            {
                Length d = AlongRoute;
                d = d.ToUnitType(selectedDistanceUnit);
                // Produces text such as "From Step 4: " followed by the converted distance; the
                // trailing space is part of the result.
                return $"From Step {StartSegmentName}: {d.ToString(Length.DisplayDistanceFormat)} ";
            }

        }
        public string AlongSegmentStr
        {
            get
            {
                Length d = AlongSegment;
                d = d.ToUnitType(SelectedDistanceUnit);
                return string.Format("From Step {0}: {1}", AdjacentSegmentName, d.ToString(Length.DisplayDistanceFormat));
            }
        }

        public string SegmentNoStr => string.Format("Step: {0}", SegmentNo);

        private LengthUnit selectedDistanceUnit;

        public LengthUnit SelectedDistanceUnit
        {
            get => selectedDistanceUnit;
            set
            {
                // Only the three distance strings are re-announced, since those are the properties
                // whose text depends on the unit.
                selectedDistanceUnit = value;
                NotifyOfPropertyChange("OffSegmentStr");
                NotifyOfPropertyChange("AlongRouteStr");
                NotifyOfPropertyChange("AlongSegmentStr");
            }
        }

        public string OffSegmentStr
        {
            get
            {
                // Zero, positive and NaN values are all labelled starboard; only strictly negative
                // offsets are treated as port.
                if (!(OffSegment.DistanceValue < 0))
                {
                    Length d = OffSegment;
                    d = d.ToUnitType(selectedDistanceUnit);
                    return "Stbd: " + d.ToString(Length.DisplayDistanceFormat);
                }

                else
                {
                    Length d = OffSegment;
                    // The sign is flipped so a port offset is shown as a positive distance; for
                    // example, -12 becomes "Port: 12" in the chosen unit.
                    d = d.Multiply(-1);
                    d = d.ToUnitType(selectedDistanceUnit);
                    return "Port: " + d.ToString(Length.DisplayDistanceFormat);
                }

            }
        }

        public string DepthStr => "Depth: " + Depth.ToElevationString();

        public string AltitudeStr => "Alt: " + Altitude.ToElevationString();

        private Brush color;
        public Brush Color
        {
            get => this.color;

            set
            {
                this.color = value;
                this.OnPropertyChanged("Color");
            }
        }

        private Brush background;
        public Brush Background
        {
            get => this.background;

            set
            {
                this.background = value;
                this.OnPropertyChanged("Background");
            }
        }

        public ReportDataViewModel(LengthUnit selectedDistanceUnit)
        {
            this.Color = Brushes.Yellow;
            // Assigning through the property raises the distance-string notifications during
            // construction.
            this.SelectedDistanceUnit = selectedDistanceUnit;
        }

    }

    /// <summary>
    /// Keeps the point fixed from construction: X is read as the distance along the route and Y as
    /// the depth.
    /// </summary>
    public class RouteNodeViewModel
    {
        public RouteNodeViewModel(string name, Point pt, LengthUnit selectedDistanceUnit)
        {
            Name = name;
            point = pt;
            this.selectedDistanceUnit = selectedDistanceUnit;
        }

        public string Name { get; set; }

        public string NameStr => string.Format("Step: {0}", Name);

        public double DepthD => point.Y;
        public double AlongRouteD => point.X;
        public double VerticalError { get; set; }
        /// <summary>
        /// X is taken as already being in selectedDistanceUnit and wrapped as a Length for
        /// formatting, not converted.
        /// </summary>
        public string AlongRouteStr => string.Format("From Start: {0}", Length.FromUnit(AlongRouteD, selectedDistanceUnit).ToString(Length.DisplayDistanceFormat));
        /// <summary>
        /// Y is treated as an elevation value and formatted with the elevation formatter.
        /// </summary>
        public string DepthStr => string.Format("Depth: {0}", Length.FromElevation(DepthD).ToElevationString());

        private readonly LengthUnit selectedDistanceUnit;
        private Point point;
    }

}
