/*
 * Wraps an AisTarget in a new AisGuidanceTarget, which subscribes to the target's Updated event.
 */
namespace ElleVo.Ais.Models
{
    static class VesselGuidanceTargetFactory
    {
        public static AisGuidanceTarget Create(AisTarget item)
        {
            return new AisGuidanceTarget(item);
        }
    }
}
