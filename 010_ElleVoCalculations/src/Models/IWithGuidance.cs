/*
 * Marks an object that exposes an associated guidance object.
 */
using ElleVo.Guidance.Models;

namespace ElleVo.Calculations.Models
{
    public interface IWithGuidance
    {
        GuidanceObject GuidanceObject { get; }
    }
}
