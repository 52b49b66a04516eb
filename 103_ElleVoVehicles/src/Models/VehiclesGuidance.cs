/*
 * A guidance object named Vehicles that registers itself with the IoC-resolved guidance object
 * service when built and removes itself on dispose.
 */
using Caliburn.Micro;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;

namespace ElleVo.Vehicles.Models;

public class VehiclesGuidance : GuidanceObject
{
    public VehiclesGuidance() : base("Vehicles")
    {
        IoC.Get<IGuidanceObjectService>().AddItem(this);
    }

    protected override void OnDispose()
    {
        base.OnDispose();
        IoC.Get<IGuidanceObjectService>().RemoveItem(this);
    }
}
