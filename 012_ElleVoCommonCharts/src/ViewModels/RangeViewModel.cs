using ElleVo.Common.ViewModel;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Common.Charts.ViewModels
{

    /// <summary>
    /// ViewModel for the range indicator in a Radial Gauge
    /// </summary>
    public class RangeViewModel : BindableObject
    {
        private double innerEndExtent;
        private double innerStartExtent;
        private double outerEndExtent;
        private double outerStartExtent;
        private double endValue;
        private double startValue;
        private Brush brush;
        private Brush outline;
        private Visibility visibility;

        /// <summary>
        /// Visible by default, so a range shows as soon as it gets values and a brush.
        /// </summary>
        public RangeViewModel()
        {
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Start Value for the range indicator
        /// </summary>
        public double StartValue
        {
            get
            {
                return this.startValue;
            }
            set
            {
                // Like every setter here, a change notice is raised only when the value really
                // changes, so repeated updates with the same data cause no redraw.
                if (this.startValue != value)
                {
                    this.startValue = value;
                    RaisePropertyChanged("StartValue");
                }
            }
        }

        /// <summary>
        /// End Value for the range indicator
        /// </summary>
        public double EndValue
        {
            get
            {
                return this.endValue;
            }
            set
            {
                if (this.endValue != value)
                {
                    this.endValue = value;
                    RaisePropertyChanged("EndValue");
                }
            }
        }

        /// <summary>
        /// Controls the size of the hole in the range based on the scale of the gauge
        /// </summary>
        public double InnerStartExtent
        {
            // Inner and outer extents are fractions of the gauge scale rather than pixels; the
            // hole is the gap between inner and outer.
            get
            {
                return this.innerStartExtent;
            }
            set
            {
                if (this.innerStartExtent != value)
                {
                    this.innerStartExtent = value;
                    RaisePropertyChanged("InnerStartExtent");
                }
            }
        }

        /// <summary>
        /// Controls the size of the end hole in the range based on the scale of the gauge
        /// </summary>
        public double InnerEndExtent
        {
            get
            {
                return this.innerEndExtent;
            }
            set
            {
                if (this.innerEndExtent != value)
                {
                    this.innerEndExtent = value;
                    RaisePropertyChanged("InnerEndExtent");
                }
            }
        }

        /// <summary>
        /// Controls the start size of the range based on the scale of the gauge
        /// </summary>
        public double OuterStartExtent
        {
            get
            {
                return this.outerStartExtent;
            }
            set
            {
                if (this.outerStartExtent != value)
                {
                    this.outerStartExtent = value;
                    RaisePropertyChanged("OuterStartExtent");
                }
            }
        }

        /// <summary>
        /// Controls the end size of the range based on the scale of the gauge
        /// </summary>
        public double OuterEndExtent
        {
            get
            {
                return this.outerEndExtent;
            }
            set
            {
                if (this.outerEndExtent != value)
                {
                    this.outerEndExtent = value;
                    RaisePropertyChanged("OuterEndExtent");
                }
            }
        }

        /// <summary>
        /// Reference comparison: a new brush object of the same colour still raises a change.
        /// </summary>
        public Brush Brush
        {
            get => this.brush;
            set
            {
                if (value != this.brush)
                {
                    this.brush = value;
                    RaisePropertyChanged(nameof(Brush));
                }
            }
        }

        public Brush Outline
        {
            get => this.outline;
            set
            {
                if (value != this.outline)
                {
                    this.outline = value;
                    RaisePropertyChanged(nameof(Outline));
                }
            }
        }

        public Visibility Visibility
        {
            get => this.visibility;
            set
            {
                if (value != this.visibility)
                {
                    this.visibility = value;
                    RaisePropertyChanged(nameof(this.Visibility));
                }
            }
        }
    }
}
