using System.Windows;
using System.Windows.Media;
using ElleVo.Common.ViewModel;

namespace ElleVo.Common.Charts.ViewModels
{
    /// <summary>
    /// One horizontal or vertical line at a fixed value on the chart axis whose title is
    /// AxisTitle. ValueOverlayBinderInfo binds the overlay series to Value, Thickness, Brush,
    /// Opacity and Visibility, so changes here move or restyle the line.
    /// </summary>
    public class ValueOverlayViewModel : BindableObject
    {
        private string axisTitle;
        private double value;
        private double thickness = 1d;
        private Brush brush;
        private double opacity = 1d;
        private Visibility visibility = Visibility.Visible;

        /// <summary>
        /// Title of the axis the line belongs to; matched against the chart's axis titles when the
        /// overlay is created.
        /// </summary>
        public string AxisTitle
        {
            get => axisTitle;
            set
            {
                if (axisTitle != value)
                {
                    axisTitle = value;
                    NotifyOfPropertyChange(nameof(AxisTitle));
                }
            }
        }

        public double Value
        {
            get => value;
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    NotifyOfPropertyChange(nameof(Value));
                }
            }
        }

        public double Thickness
        {
            get => thickness;
            set
            {
                if (thickness != value)
                {
                    thickness = value;
                    NotifyOfPropertyChange(nameof(Thickness));
                }
            }
        }

        public Brush Brush
        {
            get => brush;
            set
            {
                if (brush != value)
                {
                    brush = value;
                    NotifyOfPropertyChange(nameof(Brush));
                }
            }
        }

        public double Opacity
        {
            get => opacity;
            set
            {
                if (opacity != value)
                {
                    opacity = value;
                    NotifyOfPropertyChange(nameof(Opacity));
                }
            }
        }

        public Visibility Visibility
        {
            get => visibility;
            set
            {
                if (visibility != value)
                {
                    visibility = value;
                    NotifyOfPropertyChange(nameof(Visibility));
                }
            }
        }
    }
}
