/*
 * Selects which wheel movement applies: any movement, up only, or down only.
 */
namespace ElleVo.Common.Gestures
{
    public enum MouseWheelAction
    {
        AllMovement,
        WheelUp,
        WheelDown
    }
}
