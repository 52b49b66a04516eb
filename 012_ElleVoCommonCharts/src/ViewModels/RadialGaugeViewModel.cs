using ElleVo.Common.ViewModel;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Common.Charts.ViewModels
{
    /// <summary>
    /// Radial gauge with a needle and up to three range bands, defaulting to a full 0 to 360 degree
    /// circle.
    /// </summary>
    public class RadialGaugeViewModel : BindableObject
    {
        private double startAngle;
        private double endAngle;
        private double guageValue;
        private Brush needleBrush;

        public RadialGaugeViewModel()
        {
            // The primary range is filled across the whole 0 to 360 scale in blue by default.
            Range = new RangeViewModel()
            {
                Brush = Brushes.Blue,
                StartValue = 0,
                EndValue = 360,
                Visibility = Visibility.Visible
            };
            Range1 = new RangeViewModel();
            Range2 = new RangeViewModel();
            // The default angles describe a full circle, matching the range's 0 to 360 values.
            StartAngle = 0;
            EndAngle = 360;
        }

        /// <summary>
        /// Gets or sets the start angle of the gauge.
        /// </summary>
        /// <value>The start angle.</value>
        /// <default>0</default>
        public double StartAngle
        {
            get
            {
                return this.startAngle;
            }
            set
            {
                if (value != this.startAngle)
                {
                    this.startAngle = value;
                    RaisePropertyChanged("StartAngle");
                }
            }
        }

        /// <summary>
        /// Gets or sets the end angle of the gauge.
        /// </summary>
        /// <value>The end angle.</value>
        /// <default>360</default>
        public double EndAngle
        {
            get
            {
                return this.endAngle;
            }
            set
            {
                if (value != this.endAngle)
                {
                    this.endAngle = value;
                    RaisePropertyChanged("EndAngle");
                }
            }
        }

        /// <summary>
        /// Gets or sets the value to be displayed in the gauge.
        /// </summary>
        /// <value>The value to be displayed in the gauge.</value>
        /// <default>0</default>
        public double GaugeValue
        {
            get
            {
                return this.guageValue;
            }
            set
            {
                if (value != this.guageValue)
                {
                    this.guageValue = value;
                    RaisePropertyChanged("GaugeValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets the brush for the Needle
        /// </summary>
        public Brush NeedleBrush
        {
            get => this.needleBrush;
            set
            {
                if (value != this.needleBrush)
                {
                    this.needleBrush = value;
                    RaisePropertyChanged(nameof(NeedleBrush));
                }
            }
        }

        /// <summary>
        /// Gets the primary range indicator in the gauge.
        /// </summary>
        public RangeViewModel Range { get; }

        /// <summary>
        /// Gets the secondary range indicator in the gauge.
        /// </summary>
        public RangeViewModel Range1 { get; }

        /// <summary>
        /// Gets the third range indicator in the gauge.
        /// </summary>
        public RangeViewModel Range2 { get; }
    }
}
