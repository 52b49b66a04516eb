/*
 * A separate copy of the altitude (0) or heave (1) choice for the MruOpvtHssHr namespace.
 */
namespace ElleVo.IO.InertialLabs.MruOpvtHssHr
{
    internal enum VerticalPositionType
    {
        Altitude,
        Heave
    }
}
