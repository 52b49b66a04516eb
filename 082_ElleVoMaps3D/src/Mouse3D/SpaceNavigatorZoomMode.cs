namespace ElleVo.Maps3D.Mouse3D
{
    /// <summary>
    /// Sets what the device's zoom axis does to the camera.
    /// </summary>
    public enum SpaceNavigatorZoomMode
    {
        /// <summary>
        /// Zooming in with the SpaceNavigator will bring the camera closer to the model, zooming out with the SpaceNavigator will move the camera away from the 3D model.
        /// </summary>
        InOut,
        /// <summary>
        /// Zooming in with the SpaceNavigator will move the camera up, zooming out with the SpaceNavigator will move the camera down.
        /// </summary>
        UpDown
    }
}
