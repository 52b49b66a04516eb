/*
 * Draws a 2-pixel red vertical line down the control's full height, at a horizontal position given
 * as a fraction of its width. Changing HorizontalPosition invalidates the visual, which makes WPF
 * call OnRender again with the new position.
 */
using System.Windows;
using System.Windows.Media;
using Brush = System.Windows.Media.Brush;
using Control = System.Windows.Controls.Control;
using Pen = System.Windows.Media.Pen;
using Point = System.Windows.Point;

namespace ElleVo.Common.Charts.Views
{
    public class VerticalBarControl : Control
    {
        private readonly Pen linePen;

        /// <summary>
        /// The metadata gives no default, so the position starts at 0.0 and the line at the left
        /// edge.
        /// </summary>
        public static readonly DependencyProperty HorizontalPositionProperty =
            DependencyProperty.Register("HorizontalPosition", typeof(double), typeof(VerticalBarControl), new PropertyMetadata(OnHorizontalPositionUpdated));

        public double HorizontalPosition
        {
            get { return (double)GetValue(HorizontalPositionProperty); }
            set { SetValue(HorizontalPositionProperty, value); }
        }

        private static void OnHorizontalPositionUpdated(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var spectrogram = (VerticalBarControl)sender;

            spectrogram.InvalidateVisual();
        }

        public VerticalBarControl()
        {
            linePen = new Pen(new SolidColorBrush(Colors.Red), 2);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Skipped until layout gives the control a width, when there is nothing to draw on.
            if (ActualWidth <= 0.0)
            {
                return;
            }

            // Scales the fraction to pixels: 0.25 on a 400-pixel-wide control draws at x = 100.
            var xPixel = HorizontalPosition * ActualWidth;

            drawingContext.DrawLine(linePen, new Point(xPixel, 0), new Point(xPixel, ActualHeight));
        }
    }
}
