/*
 * Lists the three states of an animation: stopped, started and paused.
 */
namespace ElleVo.Maps3D.Tools
{
    public enum AnimateStatus
    {
        Stop,
        Start,
        Pause
    }
}
