// Stand-in for HelixToolkit.Wpf: how the camera controller moves the camera.
namespace HelixToolkit.Wpf
{
    public enum CameraMode
    {
        /// <summary>The camera turns and zooms around a target point in front of it.</summary>
        Inspect,

        /// <summary>The camera turns about its own position, as when looking around.</summary>
        WalkAround,
    }
}
