// Stand-in for HelixToolkit.Wpf: the 3D view control, a plain Viewport3D host with a camera, its children and the view settings.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// Hosts a <see cref="Viewport3D"/> (<see cref="Viewport"/>) showing <see cref="Children"/>
    /// through <see cref="Camera"/>, and raises <see cref="CameraChanged"/> whenever the camera is
    /// replaced or moved. The mouse wheel zooms through <see cref="CameraController"/>. The view
    /// cube, coordinate system, frame rate and camera info overlays are kept as settings only.
    /// </summary>
    public class HelixViewport3D : Control
    {
        public static readonly DependencyProperty CameraProperty = DependencyProperty.Register(
            nameof(Camera), typeof(ProjectionCamera), typeof(HelixViewport3D), new PropertyMetadata(null, CameraPropertyChanged));

        public static readonly DependencyProperty ShowCoordinateSystemProperty = DependencyProperty.Register(
            nameof(ShowCoordinateSystem), typeof(bool), typeof(HelixViewport3D), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowViewCubeProperty = DependencyProperty.Register(
            nameof(ShowViewCube), typeof(bool), typeof(HelixViewport3D), new PropertyMetadata(true));

        public static readonly DependencyProperty ShowFrameRateProperty = DependencyProperty.Register(
            nameof(ShowFrameRate), typeof(bool), typeof(HelixViewport3D), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowTriangleCountInfoProperty = DependencyProperty.Register(
            nameof(ShowTriangleCountInfo), typeof(bool), typeof(HelixViewport3D), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowCameraInfoProperty = DependencyProperty.Register(
            nameof(ShowCameraInfo), typeof(bool), typeof(HelixViewport3D), new PropertyMetadata(false));

        public static readonly DependencyProperty ZoomSensitivityProperty = DependencyProperty.Register(
            nameof(ZoomSensitivity), typeof(double), typeof(HelixViewport3D), new PropertyMetadata(1.0));

        public static readonly DependencyProperty ZoomAroundMouseDownPointProperty = DependencyProperty.Register(
            nameof(ZoomAroundMouseDownPoint), typeof(bool), typeof(HelixViewport3D), new PropertyMetadata(false));

        public static readonly DependencyProperty RotateAroundMouseDownPointProperty = DependencyProperty.Register(
            nameof(RotateAroundMouseDownPoint), typeof(bool), typeof(HelixViewport3D), new PropertyMetadata(false));

        public static readonly DependencyProperty PanGestureProperty = DependencyProperty.Register(
            nameof(PanGesture), typeof(MouseGesture), typeof(HelixViewport3D), new PropertyMetadata(new MouseGesture(MouseAction.RightClick, ModifierKeys.Shift)));

        /// <summary>Raised when the camera is replaced or any of its properties changes.</summary>
        public static readonly RoutedEvent CameraChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(CameraChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HelixViewport3D));

        // One wheel notch (120) zooms by this relative amount at sensitivity 1.
        private const double WheelZoomStep = 0.1;

        private readonly Border host;

        /// <summary>
        /// The view is this fixed Border around the Viewport3D, which GetVisualChild returns as the
        /// only child. HelixToolkit instead builds the view from a control template, so a Template
        /// set on this control is not shown here.
        /// </summary>
        public HelixViewport3D()
        {
            Viewport = new Viewport3D();

            // The transparent background lets the mouse reach the control where no model is hit.
            host = new Border { Background = Brushes.Transparent, Child = Viewport };
            AddVisualChild(host);
            AddLogicalChild(host);

            CameraController = new CameraController(this);
            Camera = new PerspectiveCamera(new Point3D(0, -10, 10), new Vector3D(0, 10, -10), new Vector3D(0, 0, 1), 45);
        }

        public event RoutedEventHandler CameraChanged
        {
            add => AddHandler(CameraChangedEvent, value);
            remove => RemoveHandler(CameraChangedEvent, value);
        }

        /// <summary>The camera of the view; the viewport shows through it.</summary>
        public ProjectionCamera Camera
        {
            get => (ProjectionCamera)GetValue(CameraProperty);
            set => SetValue(CameraProperty, value);
        }

        /// <summary>The visuals shown: the children of <see cref="Viewport"/>.</summary>
        public Visual3DCollection Children => Viewport.Children;

        public Viewport3D Viewport { get; }

        public CameraController CameraController { get; }

        public bool ShowCoordinateSystem
        {
            get => (bool)GetValue(ShowCoordinateSystemProperty);
            set => SetValue(ShowCoordinateSystemProperty, value);
        }

        public bool ShowViewCube
        {
            get => (bool)GetValue(ShowViewCubeProperty);
            set => SetValue(ShowViewCubeProperty, value);
        }

        public bool ShowFrameRate
        {
            get => (bool)GetValue(ShowFrameRateProperty);
            set => SetValue(ShowFrameRateProperty, value);
        }

        /// <summary>
        /// ShowTriangleCountInfo only stores a value in this stub, while HelixToolkit shows the
        /// scene's triangle count in the view.
        /// </summary>
        public bool ShowTriangleCountInfo
        {
            get => (bool)GetValue(ShowTriangleCountInfoProperty);
            set => SetValue(ShowTriangleCountInfoProperty, value);
        }

        public bool ShowCameraInfo
        {
            get => (bool)GetValue(ShowCameraInfoProperty);
            set => SetValue(ShowCameraInfoProperty, value);
        }

        /// <summary>Scale of the mouse wheel zoom; 0 turns it off.</summary>
        public double ZoomSensitivity
        {
            get => (double)GetValue(ZoomSensitivityProperty);
            set => SetValue(ZoomSensitivityProperty, value);
        }

        /// <summary>
        /// This stub handles only the mouse wheel and has no mouse rotation or panning, so this
        /// setting and the two below change nothing. In HelixToolkit they steer zooming and
        /// rotating around the point under the mouse and set the gesture that pans.
        /// </summary>
        public bool ZoomAroundMouseDownPoint
        {
            get => (bool)GetValue(ZoomAroundMouseDownPointProperty);
            set => SetValue(ZoomAroundMouseDownPointProperty, value);
        }

        public bool RotateAroundMouseDownPoint
        {
            get => (bool)GetValue(RotateAroundMouseDownPointProperty);
            set => SetValue(RotateAroundMouseDownPointProperty, value);
        }

        public MouseGesture PanGesture
        {
            get => (MouseGesture)GetValue(PanGestureProperty);
            set => SetValue(PanGestureProperty, value);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index)
        {
            if (index != 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            return host;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            host.Measure(constraint);
            return host.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            host.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (e.Handled || ZoomSensitivity == 0)
            {
                return;
            }

            // Wheel forward (positive delta) zooms in.
            CameraController.Zoom(-e.Delta / 120.0 * WheelZoomStep * ZoomSensitivity);
            e.Handled = true;
        }

        private static void CameraPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (HelixViewport3D)d;
            if (e.OldValue is ProjectionCamera oldCamera && !oldCamera.IsFrozen)
            {
                oldCamera.Changed -= view.OnCameraPropertiesChanged;
            }

            var camera = e.NewValue as ProjectionCamera;
            if (camera != null && !camera.IsFrozen)
            {
                camera.Changed += view.OnCameraPropertiesChanged;
            }

            view.Viewport.Camera = camera;
            view.RaiseEvent(new RoutedEventArgs(CameraChangedEvent, view));
        }

        private void OnCameraPropertiesChanged(object sender, EventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(CameraChangedEvent, this));
        }
    }
}
