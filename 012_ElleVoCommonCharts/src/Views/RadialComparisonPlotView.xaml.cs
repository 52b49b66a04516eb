/*
 * Tracks the pixels-per-unit scale of a radial chart and publishes it as ScaleX and ScaleY with
 * change notification. Both data ranges are set to 2 in the constructor, and the pixel sizes come
 * from size changes of the radius axis. Changes to the chart's WindowRect are subscribed once the
 * view has loaded, and each of these inputs recomputes the scales through UpdateScale.
 */
using System.ComponentModel;
using System.Windows;
using Infragistics;

namespace ElleVo.Common.Charts.Views
{
    public partial class RadialComparisonPlotView : INotifyPropertyChanged
    {
        /// <summary>
        /// Nullable inputs to UpdateScale; a scale is recomputed only when both its range and its
        /// pixel size are known.
        /// </summary>
        private double? xRange;
        private double? yRange;
        private double? yHeight;
        private double? xWidth;
        private double scaleX;
        private double scaleY;

        public RadialComparisonPlotView()
        {
            InitializeComponent();
            xRange = 2;
            yRange = 2;
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            RadialColumnChart.WindowRectChanged += OnDataChartWindowRectChanged;
        }

        public double ScaleX
        {
            get { return scaleX; }
            set
            {
                // Raises PropertyChanged only when the value actually changes.
                if (value != scaleX)
                {
                    scaleX = value;
                    OnPropertyChanged("ScaleX");
                }
            }
        }

        public double ScaleY
        {
            get { return scaleY; }
            set
            {
                if (value != scaleY)
                {
                    scaleY = value;
                    OnPropertyChanged("ScaleY");
                }
            }
        }

        private void OnDataChartWindowRectChanged(object sender, RectChangedEventArgs e)
        {
            UpdateScale();
        }

        private void UpdateScale()
        {
            // Example: a 300 px axis over range 2 with a WindowRect width of 1 gives 150 px per
            // unit, and zooming to width 0.5 gives 300.
            if (xRange != null && xWidth != null)
            {
                var scaleX = xWidth.Value / xRange.Value / RadialColumnChart.WindowRect.Width;
                ScaleX = scaleX;
            }

            if (yRange != null && yHeight != null)
            {
                var scaleY = yHeight.Value / yRange.Value / RadialColumnChart.WindowRect.Height;
                ScaleY = scaleY;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        private void OnRadiusAxisSizedChanged(object sender, SizeChangedEventArgs e)
        {
            // An empty size clears both pixel sizes, so UpdateScale then leaves ScaleX and ScaleY
            // at their last values.
            if (e.NewSize.IsEmpty)
            {
                xWidth = null;
                yHeight = null;
            }
            else
            {
                xWidth = e.NewSize.Width;
                yHeight = e.NewSize.Width; //aspect ratio should equal 1.0, so assume width = height
            }

            UpdateScale();
        }
    }
}
