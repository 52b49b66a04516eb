// Stand-in for System.Windows.Interactivity: a behaviour that moves, scales and turns its element by manipulation (touch) gestures.
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Enables manipulation on the element and applies each manipulation delta to its
    /// RenderTransform, limited to the <see cref="SupportedGestures"/> (translation along X and/or
    /// Y, rotation, scaling), around the manipulation origin in the parent's coordinates.
    /// </summary>
    public class TranslateZoomRotateBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty SupportedGesturesProperty = DependencyProperty.Register(
            nameof(SupportedGestures), typeof(ManipulationModes), typeof(TranslateZoomRotateBehavior), new PropertyMetadata(ManipulationModes.All));

        public ManipulationModes SupportedGestures
        {
            get => (ManipulationModes)GetValue(SupportedGesturesProperty);
            set => SetValue(SupportedGesturesProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.IsManipulationEnabled = true;
            AssociatedObject.ManipulationStarting += OnManipulationStarting;
            AssociatedObject.ManipulationDelta += OnManipulationDelta;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.ManipulationStarting -= OnManipulationStarting;
            AssociatedObject.ManipulationDelta -= OnManipulationDelta;
            base.OnDetaching();
        }

        private void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            e.Mode = SupportedGestures;
            // Deltas are measured in the parent's space, which does not move with the element.
            if (VisualTreeHelper.GetParent(AssociatedObject) is IInputElement parent)
                e.ManipulationContainer = parent;
        }

        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            var gestures = SupportedGestures;
            var delta = e.DeltaManipulation;
            var element = AssociatedObject;
            // The origin is in the parent's space; RenderTransform acts after the layout offset and
            // around RenderTransformOrigin, so both are taken off to turn and scale around it.
            var layoutOffset = VisualTreeHelper.GetOffset(element);
            var origin = new Point(
                e.ManipulationOrigin.X - layoutOffset.X - element.RenderTransformOrigin.X * element.ActualWidth,
                e.ManipulationOrigin.Y - layoutOffset.Y - element.RenderTransformOrigin.Y * element.ActualHeight);
            var matrix = element.RenderTransform?.Value ?? Matrix.Identity;

            if ((gestures & ManipulationModes.Rotate) != 0 && delta.Rotation != 0)
                matrix.RotateAt(delta.Rotation, origin.X, origin.Y);

            if ((gestures & ManipulationModes.Scale) != 0 && (delta.Scale.X != 1 || delta.Scale.Y != 1))
                matrix.ScaleAt(delta.Scale.X, delta.Scale.Y, origin.X, origin.Y);

            var offsetX = (gestures & ManipulationModes.TranslateX) != 0 ? delta.Translation.X : 0;
            var offsetY = (gestures & ManipulationModes.TranslateY) != 0 ? delta.Translation.Y : 0;
            if (offsetX != 0 || offsetY != 0)
                matrix.Translate(offsetX, offsetY);

            element.RenderTransform = new MatrixTransform(matrix);
            e.Handled = true;
        }
    }
}
