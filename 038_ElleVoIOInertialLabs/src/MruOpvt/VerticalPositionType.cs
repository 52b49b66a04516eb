/*
 * Chooses whether the vertical position is altitude (0) or heave (1).
 */
namespace ElleVo.IO.InertialLabs.MruOpvt
{
    internal enum VerticalPositionType
    {
        Altitude, 
        Heave
    }
}
