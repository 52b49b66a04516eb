// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): Viewport3DX, the 3D view. A plain ItemsControl here: it holds the scene elements and camera and draws nothing.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf.SharpDX.Elements2D;
using Color = System.Windows.Media.Color;

namespace HelixToolkit.Wpf.SharpDX
{
    public enum MSAALevel
    {
        Disable = 0,
        Two = 2,
    }

    public interface IRenderHost
    {
        double ActualWidth { get; }

        double ActualHeight { get; }
    }

    public class RenderContext
    {
        public RenderContext(IRenderHost renderHost)
        {
            RenderHost = renderHost;
        }

        public IRenderHost RenderHost { get; }
    }

    public class Viewport3DX : ItemsControl, IDisposable, IRenderHost
    {
        public Viewport3DX()
        {
            CameraController = new CameraController(this);
            RenderContext = new RenderContext(this);
        }

        /// <summary>Not public in the library either; reached through reflection by callers.</summary>
        internal CameraController CameraController { get; }

        public RenderContext RenderContext { get; }

        /// <summary>
        /// Camera and the settings below are plain properties in this stub, unlike the library's
        /// dependency properties, so none can be bound and none raise a change notice.
        /// </summary>
        public Camera Camera { get; set; } = new PerspectiveCamera();

        public IEffectsManager EffectsManager { get; set; }

        public ObservableCollection<Element2D> Items2D { get; } = new ObservableCollection<Element2D>();

        public MSAALevel MSAA { get; set; } = MSAALevel.Disable;

        public bool EnableSwapChainRendering { get; set; }

        public Color BackgroundColor { get; set; } = Colors.White;

        public bool IsShadowMappingEnabled { get; set; }

        public bool EnableD2DRendering { get; set; } = true;

        public bool ShowFrameRate { get; set; }

        public bool ShowFrameDetails { get; set; }

        public bool ShowTriangleCountInfo { get; set; }

        public bool ShowCoordinateSystem { get; set; }

        public bool ShowViewCube { get; set; } = true;

        public bool IsViewCubeEdgeClicksEnabled { get; set; }

        public bool IsViewCubeMoverEnabled { get; set; }

        public double ViewCubeVerticalPosition { get; set; }

        public double ViewCubeHorizontalPosition { get; set; }

        public bool UseDefaultGestures { get; set; } = true;

        public Vector3D ModelUpDirection { get; set; } = new Vector3D(0, 1, 0);

        /// <summary>
        /// Moves the camera back along its look direction until the box fits a 45-degree view.
        /// No animation runs here; the move is immediate.
        /// </summary>
        public void ZoomExtents(Rect3D bounds, double animationTime = 0)
        {
            if (bounds.IsEmpty || Camera == null)
            {
                return;
            }

            var center = new Point3D(bounds.X + (bounds.SizeX / 2), bounds.Y + (bounds.SizeY / 2), bounds.Z + (bounds.SizeZ / 2));
            var radius = Math.Sqrt((bounds.SizeX * bounds.SizeX) + (bounds.SizeY * bounds.SizeY) + (bounds.SizeZ * bounds.SizeZ)) / 2;
            var direction = Camera.LookDirection;
            direction.Normalize();
            // The half-angle is fixed at 22.5 degrees, unlike the library, which uses the camera's
            // own field of view; for a radius of 1 the camera ends about 2.61 from the centre.
            var distance = radius / Math.Sin(22.5 * Math.PI / 180);
            Camera.LookAt(center, direction * distance, animationTime);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
