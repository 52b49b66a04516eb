// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): CameraController, the mouse handling of the view; nothing animates here.
namespace HelixToolkit.Wpf.SharpDX
{
    public class CameraController
    {
        public CameraController(Viewport3DX viewport)
        {
            Viewport = viewport;
        }

        public Viewport3DX Viewport { get; }

        /// <summary>Nothing animates here, so there is nothing to stop.</summary>
        public void StopAnimations()
        {
        }
    }
}
