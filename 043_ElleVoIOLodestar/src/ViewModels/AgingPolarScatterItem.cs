using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.Lodestar.ViewModels
{
    /// <summary>
    /// A plotted point whose opacity fades with age, so older aiding fixes show fainter.
    /// </summary>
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
                if (this.opacity != value)
                {
                    this.opacity = value;
                    this.NotifyOfPropertyChange("Opacity");
                }
            }
        }

        public void UpdateOpacity(double halfLife)
        {
            // Halves opacity every halfLife seconds: with halfLife 10, a 20 s old point has
            // opacity 0.25; halfLife must not be zero.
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
}
