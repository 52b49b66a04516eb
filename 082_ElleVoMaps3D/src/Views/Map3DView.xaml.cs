/*
 * Hosts a Helix 3D viewport driven by a Map3D model, configures its camera, lights and gestures
 * once on load, and auto-hides a menu panel. A ten-second timer hides the panel and attaches a
 * mouse-move handler; the next mouse move shows it again, restarts the timer and detaches that
 * handler. Right-button drags are watched to limit camera rotation, and left-button drags stop
 * item following.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using HelixToolkit.Wpf;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Models;
using System.Windows.Threading;

namespace ElleVo.Maps3D.Views
{
    /// <summary>
    /// Interaction logic for Map3DView.xaml
    /// </summary>
    public partial class Map3DView : UserControl
    {
        /// <summary>
        /// Drives auto-hide; it is enabled at construction, so the menu hides ten seconds after
        /// creation.
        /// </summary>
        DispatcherTimer timer;
        /// <summary>
        /// Guards OnControlLoaded, which can run more than once; without it zoom sensitivity would
        /// halve again and duplicate lights would be added.
        /// </summary>
        bool isLoaded = false;
        /// <summary>
        /// Mouse position from the previous right-drag move, used to find the vertical drag
        /// direction.
        /// </summary>
        Point lastPt;

        public Map3DView()
        {

            InitializeComponent();

            InitializeControl();

            timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(10), IsEnabled = true };
            timer.Tick += OnTimerTick;

            MenuStack.Visibility = Visibility.Visible;
        }

        void OnMouseMove(object sender, MouseEventArgs e)
        {
            ShowControls();
        }

        void OnTimerTick(object sender, object e)
        {
            HideControls();
        }

        private void HideControls()
        {
            MenuStack.Visibility = Visibility.Hidden;
            timer?.Stop();
            // The handler is attached only while the panel is hidden, so movement over a visible
            // panel does not restart the countdown.
            this.MouseMove += new MouseEventHandler(OnMouseMove);
        }

        private void ShowControls()
        {
            MenuStack.Visibility = Visibility.Visible;
            timer?.Start();
            // Removing a new delegate instance works because delegate equality compares target and
            // method.
            this.MouseMove -= new MouseEventHandler(OnMouseMove);
        }

        void InitializeControl()
        {
            helix.ShowCoordinateSystem = true;
            helix.ShowViewCube = false;

            Map3D = new Map3D();
            Map3D.HelixViewport3D = helix;
        }

        public Map3D Map3D { get; private set; }

        void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            if (isLoaded)
                return;

            // Halves the viewport's existing zoom sensitivity.
            helix.ZoomSensitivity /= 2;

            helix.ShowFrameRate = false;
            helix.ShowTriangleCountInfo = false;
            helix.ZoomAroundMouseDownPoint = true;
            helix.RotateAroundMouseDownPoint = true;

            // Camera at the origin looking 25 units along +Y with Z up, 45° field of view,
            // clipping between 1 and 10000.
            helix.Camera = new PerspectiveCamera(new Point3D(), new Vector3D(0.0, 25.0, 0.0), new Vector3D(0.0, 0.0, 1.0), 45) 
                { NearPlaneDistance = 1, FarPlaneDistance = 10000 };

            helix.Children.Add(new ModelVisual3D()
            { 
                Content = new AmbientLight(Color.FromArgb(255, 75, 75, 75)) 

            });

            // Position and direction are bound to the camera, so this light follows the view.
            var spotLight = new SpotLight(Colors.LightGray, new Point3D(), new Vector3D(), 90, 0);
            BindingOperations.SetBinding(spotLight, SpotLight.DirectionProperty, new Binding("Camera.LookDirection") { Source = helix });
            BindingOperations.SetBinding(spotLight, SpotLight.PositionProperty, new Binding("Camera.Position") { Source = helix });
            helix.Children.Add(new ModelVisual3D()
            {
                Content = spotLight 
            });

            helix.PanGesture = new MouseGesture(MouseAction.MiddleClick);

            isLoaded = true;

        }
        void SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Tree items that are not LodControlBase leave the selection unchanged.
            if (e.NewValue is LodControlBase)
            {
                Map3D.SelectedItem = e.NewValue as LodControlBase;
            }
        }
        void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
            {
            // A tool with a non-empty context menu lets the event continue; otherwise it is marked
            // handled so it stops routing.
            if (Map3D.ToolsLayer?.Tool != null &&
                Map3D.ToolsLayer.Tool.ContextMenu != null &&
                Map3D.ToolsLayer.Tool.ContextMenu.Count > 0)
                    return;

                e.Handled = true;
            }
        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (Map3D != null)
            {
                if ((e.RightButton == MouseButtonState.Pressed) && !Map3D.FreeZAxisRotation)
                {
                    Vector3D v = helix.Camera.LookDirection;
                    v.Normalize();

                    Point p = Mouse.GetPosition(null);
                    Vector cur = p - lastPt;
                    // v.Z is the vertical part of the unit look direction; with look direction (0,
                    // 1, -0.1), Z is -0.1 > -0.15, so an upward drag sets sensitivity 0 and
                    // rotation is blocked for that move.
                    if ((v.Z > -0.15) && (cur.Y < 0))
                    {
                        helix.CameraController.RotationSensitivity = 0;

                    }
                    else
                    {
                        helix.CameraController.RotationSensitivity = 1.0;

                    }

                    // Updated only during right-drags, so the first move of a new drag compares
                    // against where the last one ended.
                    lastPt = p;
                }
                else if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // Any left-button drag clears the followed item.
                    Map3D.FollowedItem = null;
                }
            }

        }
        }
        }
