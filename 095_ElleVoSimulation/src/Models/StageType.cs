/*
 * Four stage kinds, valued 0 to 3 in declaration order.
 */
namespace ElleVo.Simulation.Models
{
    public enum StageType
    {
        Initiation,
        Normal,
        Clamp,
        Laydown
    };
}
