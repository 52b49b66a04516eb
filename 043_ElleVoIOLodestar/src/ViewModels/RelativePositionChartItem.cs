using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Geodetics.Extensions;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Lodestar.ViewModels
{
    /// <summary>
    /// A timed position shown as range and bearing from a reference location, with the same
    /// age-based fading.
    /// </summary>
    public class RelativePositionChartItem : BindableObject, ISystemTime, IComparable<TimeSpan>
    {
        private double opacity;

        public RelativePositionChartItem(TimeSpan systemTime, Geographic2D location)
        {
            this.SystemTime = systemTime;
            this.Location = location;
            // The constructor measures from the item's own location, so the first range is from
            // that point to itself.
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
        /// Measures from loc to the stored location and refreshes every binding, since range and
        /// bearing change together.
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
            // A TimeSpan argument is a boxed copy, never this instance, so this check and the null
            // check never match; ordering always comes from SystemTime.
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
}
