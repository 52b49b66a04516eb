/*
 * Defines chart items for time-stamped points that fade with age, and a screen that exposes
 * bindable collections of error ellipses and aiding-source points. Each item keeps its system time
 * and derives its UTC time and its age from the shared TimeController. Its opacity halves once for
 * each half-life of age. RelativePositionChartItem also derives a range and bearing from a
 * geographic location.
 */
using Caliburn.Micro;
using ElleVo.Common.Charts.ViewModels;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.ViewModel;
using System;
using System.Windows;

namespace ElleVo.IO.IxBlueIns.ViewModels
{
    public class PolarScatterItem : BindableObject
    {
    }

    public class AgingPolarScatterItem : BindableObject, ISystemTime
    {
        private double opacity;

        public AgingPolarScatterItem(TimeSpan systemTime, Length distance, Angle angle)
        {
            this.SystemTime = systemTime;
            this.Distance = distance;
            this.Angle = angle;
        }

        public TimeSpan SystemTime { get; private set; }

        public DateTime UtcTime
        {
            get { return TimeController.UtcFromSystem(this.SystemTime); }
        }

        /// <summary>
        /// Recomputed against the current system time on every read, so it keeps growing while the
        /// item exists; Opacity changes only when UpdateOpacity is called.
        /// </summary>
        public TimeSpan Age
        {
            get { return TimeController.SystemNow - this.SystemTime; }
        }

        public Length Distance { get; private set; }
        public Angle Angle { get; private set; }

        public double Opacity
        {
            get { return this.opacity; }
            set
            {
                // Raises a notification only on an actual change, so recomputing an unchanged
                // opacity causes no binding update.
                if (this.opacity != value)
                {
                    this.opacity = value;
                    this.NotifyOfPropertyChange("Opacity");
                }
            }
        }

        /// <summary>
        /// halfLife is in seconds, matching Age.TotalSeconds. Example: with halfLife 5, an item 10
        /// s old gets 2^(-2) = 0.25, and a brand-new one gets 1.0.
        /// </summary>
        public void UpdateOpacity(double halfLife)
        {
            this.Opacity = 1 * Math.Pow(2.0, -this.Age.TotalSeconds / halfLife);
        }

        /// <summary>
        /// Orders the item by its system time, as the observation buffer keeps its items.
        /// </summary>
        public int CompareTo(TimeSpan other)
        {
            return this.SystemTime.CompareTo(other);
        }
    }

    public class RelativePositionChartItem : BindableObject, ISystemTime, IComparable<TimeSpan>
    {
        private double opacity;

        /// <summary>
        /// The constructor passes its own location, so range and bearing start out as those from
        /// the point to itself.
        /// </summary>
        public RelativePositionChartItem(TimeSpan systemTime, Geographic2D location)
        {
            this.SystemTime = systemTime;
            this.Location = location;
            this.UpdateDistanceAngle(location);
        }

        public TimeSpan SystemTime { get; private set; }

        public DateTime UtcTime
        {
            get { return TimeController.UtcFromSystem(this.SystemTime); }
        }

        public TimeSpan Age
        {
            get { return TimeController.SystemNow - this.SystemTime; }
        }

        public Geographic2D Location { get; private set; }
        public Length Distance { get; private set; }
        public Angle Angle { get; private set; }

        public double Opacity
        {
            get { return this.opacity; }
            set
            {
                if (this.opacity != value)
                {
                    this.opacity = value;
                    this.NotifyOfPropertyChange("Opacity");
                }
            }
        }

        public void UpdateOpacity(double halfLife)
        {
            this.Opacity = 1 * Math.Pow(2.0, -this.Age.TotalSeconds / halfLife);
        }

        /// <summary>
        /// Range and bearing are measured from loc to the item's stored Location, and Refresh is
        /// called once both have been replaced.
        /// </summary>
        public void UpdateDistanceAngle(Geographic2D loc)
        {
            var result = loc.TrueRangeBearing(this.Location);
            this.Distance = result.Range;
            this.Angle = result.Bearing;
            this.Refresh();
        }

        public int CompareTo(TimeSpan other)
        {
            if (object.ReferenceEquals(this, other))
            {
                return 0;
            }
            else if (other == null)
            {
                return 1;
            }
            else
            {
                return this.SystemTime.CompareTo(other);
            }
        }
    }

    public class InsStatusPlotViewModel : Screen
    {
        private readonly ObservableObservationBuffer<DistanceAngleObservationEx> observationBuffer;
        private readonly ObservableObservationBuffer<RelativePositionChartItem> historyBuffer;

        public InsStatusPlotViewModel()
        {
            // Both collections start empty here, and their public setters allow them to be
            // replaced.
            this.ErrorEllipses = new BindableCollection<ErrorEllipseViewModel>();
            this.AidingSources = new BindableCollection<AgingPolarScatterItem>();
        }

        public BindableCollection<ErrorEllipseViewModel> ErrorEllipses { get; set; }
        public BindableCollection<AgingPolarScatterItem> AidingSources { get; set; }

        public void Update()
        {

        }
    }
}
