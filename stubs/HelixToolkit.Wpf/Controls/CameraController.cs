// Stand-in for HelixToolkit.Wpf: the camera controller of a HelixViewport3D (mode, rotation sensitivity, zoom).
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// Moves the camera of its <see cref="HelixViewport3D"/>. The target of the camera is the point
    /// <c>Position + LookDirection</c>.
    /// </summary>
    public class CameraController
    {
        private readonly HelixViewport3D viewport;

        internal CameraController(HelixViewport3D viewport)
        {
            this.viewport = viewport;
        }

        public CameraMode CameraMode { get; set; } = CameraMode.Inspect;

        /// <summary>Scale of mouse rotation; 0 turns rotation off.</summary>
        public double RotationSensitivity { get; set; } = 1.0;

        /// <summary>
        /// Zooms by a relative amount: a negative delta moves in and a positive one out, both by
        /// the factor 1 + |delta| (so -1.2 divides the distance to the target by 2.2 and 1.2
        /// multiplies it by 2.2); an orthographic camera's width changes by the same factor.
        /// </summary>
        public void Zoom(double delta)
        {
            var camera = viewport.Camera;
            if (camera == null || delta == 0 || double.IsNaN(delta))
            {
                return;
            }

            double factor = delta > 0 ? 1 + delta : 1 / (1 - delta);

            if (camera is OrthographicCamera ortho)
            {
                ortho.Width *= factor;
                return;
            }

            var target = camera.Position + camera.LookDirection;
            var lookDirection = camera.LookDirection * factor;
            camera.LookDirection = lookDirection;
            camera.Position = target - lookDirection;
        }
    }
}
