/*
 * Exposes speed-related display settings plus ArrowSize, which returns a size for a given speed,
 * with change notification from IConfigChanged.
 */
#region Using Directives


using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;

#endregion

namespace ElleVo.Vehicles.Models
{
    public interface IVehicleServiceSettings : IConfigChanged
    {
        Speed NominalSpeed { get; }

        double SizeAtSpeed { get; }

        bool ScaleWithSpeed { get; }

        double ArrowSize(Speed inputSpeed);
    }
}
