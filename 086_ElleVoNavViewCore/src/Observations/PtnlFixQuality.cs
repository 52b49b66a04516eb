/*
 * Fix qualities valued 0 to 4; MaxStates is 5, the count of members before it.
 */
namespace ElleVo.NavViewCore.Observations
{
    public enum PtnlFixQuality
    {
        Unavailable = 0,
        Autonomous, // SPS
        RTK_Float,
        RTK_Fix,
        DGPS,
        MaxStates
    }
}
