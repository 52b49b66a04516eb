// Stand-in for HelixToolkit.Wpf: the translate/rotate manipulator, keeping its target, position and allowed rotations.
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// A manipulator for the transform of a bound visual. This stand-in keeps the settings and the
    /// binding to the target; it draws no handles and takes no mouse input.
    /// </summary>
    public class CombinedManipulator : ModelVisual3D
    {
        public static readonly DependencyProperty TargetTransformProperty = DependencyProperty.Register(
            nameof(TargetTransform), typeof(Transform3D), typeof(CombinedManipulator),
            new FrameworkPropertyMetadata(Transform3D.Identity, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            nameof(Position), typeof(Point3D), typeof(CombinedManipulator), new UIPropertyMetadata(new Point3D()));

        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(
            nameof(Offset), typeof(Vector3D), typeof(CombinedManipulator), new UIPropertyMetadata(new Vector3D()));

        public static readonly DependencyProperty CanRotateXProperty = DependencyProperty.Register(
            nameof(CanRotateX), typeof(bool), typeof(CombinedManipulator), new UIPropertyMetadata(true));

        public static readonly DependencyProperty CanRotateYProperty = DependencyProperty.Register(
            nameof(CanRotateY), typeof(bool), typeof(CombinedManipulator), new UIPropertyMetadata(true));

        public static readonly DependencyProperty CanRotateZProperty = DependencyProperty.Register(
            nameof(CanRotateZ), typeof(bool), typeof(CombinedManipulator), new UIPropertyMetadata(true));

        /// <summary>The transform that manipulation changes.</summary>
        public Transform3D TargetTransform
        {
            get => (Transform3D)GetValue(TargetTransformProperty);
            set => SetValue(TargetTransformProperty, value);
        }

        public Point3D Position
        {
            get => (Point3D)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public Vector3D Offset
        {
            get => (Vector3D)GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }

        public bool CanRotateX
        {
            get => (bool)GetValue(CanRotateXProperty);
            set => SetValue(CanRotateXProperty, value);
        }

        public bool CanRotateY
        {
            get => (bool)GetValue(CanRotateYProperty);
            set => SetValue(CanRotateYProperty, value);
        }

        public bool CanRotateZ
        {
            get => (bool)GetValue(CanRotateZProperty);
            set => SetValue(CanRotateZProperty, value);
        }

        /// <summary>Binds the target transform and this manipulator's transform to the source's transform.</summary>
        public void Bind(ModelVisual3D source)
        {
            BindingOperations.SetBinding(this, TargetTransformProperty, new Binding(nameof(Transform)) { Source = source });
            BindingOperations.SetBinding(this, TransformProperty, new Binding(nameof(Transform)) { Source = source });
        }
    }
}
