using System;
using System.Xml.Linq;

using ElleVo.Framework.Framework;
using ElleVo.Vehicles.Models;

namespace ElleVo.Vehicles.Factories
{
    /// <summary>
    /// Restores a saved vehicle as the type its Type attribute names (Vehicle.ToXElement writes it);
    /// an element without one (version 1.0) is a real-time vehicle.
    /// </summary>
    public static class VehicleFactory
    {
        public static Vehicle Create(XElement element, IFileSyncService fileSyncService)
        {
            var type = (string)element.Attribute("Type") ?? nameof(RealTimeVehicle);
            switch (type)
            {
                case nameof(RealTimeVehicle):
                    return new RealTimeVehicle(element, fileSyncService);
                case nameof(UnlicensedRealTimeVehicle):
                    return new UnlicensedRealTimeVehicle(element, fileSyncService);
                case nameof(RemoteTelemetryVehicle):
                    return new RemoteTelemetryVehicle(element, fileSyncService);
                case nameof(RemoteVehicle):
                    return new RemoteVehicle(element, fileSyncService);
                default:
                    throw new NotSupportedException($"Unknown vehicle type: {type}");
            }
        }
    }
}
