using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElleVo.Common.Charts.Behaviors
{
    /// <summary>
    /// Band laid over a chart to mark a region (in the histogram, the standard deviation band).
    /// It draws its whole area with Fill and lets the mouse through to the chart below.
    /// </summary>
    public class InfoStrip : FrameworkElement
    {
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(nameof(Fill), typeof(Brush), typeof(InfoStrip),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public InfoStrip()
        {
            IsHitTestVisible = false;
        }

        public Brush Fill
        {
            get => (Brush)GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (Fill != null)
                drawingContext.DrawRectangle(Fill, null, new Rect(0, 0, ActualWidth, ActualHeight));
        }
    }
}
