/*
 * Draws a translucent white band across the part of the control's width between RangeStart and
 * RangeEnd, both given as fractions of that width. A change to either dependency property
 * invalidates the visual, so OnRender redraws the band at the new position.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElleVo.DataArchive.Controls.DataSourceSelector
{
    public class RangeWindowControl : Control
    {
        public double RangeStart
        {
            get { return (double) GetValue(RangeStartProperty); }
            set { SetValue(RangeStartProperty, value); }
        }

        public double RangeEnd
        {
            get { return (double) GetValue(RangeEndProperty); }
            set { SetValue(RangeEndProperty, value); }
        }


        /// <summary>
        /// Changing either property only triggers a redraw; the values are not coerced or checked.
        /// </summary>
        public static readonly DependencyProperty RangeStartProperty =
            DependencyProperty.Register("RangeStart", typeof(double), typeof(RangeWindowControl), new PropertyMetadata(OnRangeStartUpdated));

        public static readonly DependencyProperty RangeEndProperty =
            DependencyProperty.Register("RangeEnd", typeof(double), typeof(RangeWindowControl), new PropertyMetadata(OnRangeEndUpdated));


        private readonly Brush opacityBrush;

        private static void OnRangeStartUpdated(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as RangeWindowControl).InvalidateVisual();
        }

        private static void OnRangeEndUpdated(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as RangeWindowControl).InvalidateVisual();
        }

        public RangeWindowControl()
        {
            // Set up brush to be drawn on top of unselected sections
            opacityBrush = new SolidColorBrush {Color = Colors.White, Opacity = 0.25};

            // Hit testing is off so mouse input passes through the overlay to the elements
            // beneath.
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Before layout the width is zero, so there is nothing to scale the fractions against.
            if (ActualWidth <= 0)
            {
                return;
            }

            // Draw the opacity overlay
            var posStart = RangeStart*ActualWidth;
            var posEnd = RangeEnd*ActualWidth;

            drawingContext.DrawRectangle(opacityBrush, null, new Rect(posStart, 0, posEnd - posStart, ActualHeight));
        }
    }
}
