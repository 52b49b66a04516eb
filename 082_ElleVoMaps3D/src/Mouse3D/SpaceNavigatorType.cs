/*
 * Names 3D mouse device kinds with fixed integer values, and unknown devices map to zero.
 */
namespace ElleVo.Maps3D.Mouse3D
{
    public enum SpaceNavigatorType
    {
        UnknownDevice = 0,
        SpaceNavigator = 6,
        SpaceExplorer = 4,
        SpaceTraveler = 25,
        SpacePilot = 29
    }
}
