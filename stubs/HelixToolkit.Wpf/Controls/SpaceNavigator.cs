// Stand-in for HelixToolkit.Wpf: the 3D mouse (3Dconnexion SpaceNavigator) driving a camera controller; connects to no device, so it never moves the camera.
namespace HelixToolkit.Wpf
{
    /// <summary>
    /// Hands the motion of a 3D mouse to <see cref="CameraController"/>. No 3D mouse driver is
    /// reached by this stand-in: no device connects and no motion is ever reported.
    /// </summary>
    public class SpaceNavigator
    {
        /// <summary>The controller whose camera the device moves.</summary>
        public CameraController CameraController { get; set; }

        /// <summary>Whether sideways motion pans the camera.</summary>
        public bool IsPanEnabled { get; set; }

        public double Sensitivity { get; set; } = 1.0;

        public double ZoomSensitivity { get; set; } = 1.0;

        public double RotationSensitivity { get; set; } = 1.0;
    }
}
