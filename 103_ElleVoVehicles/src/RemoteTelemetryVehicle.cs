/*
 * Defines a RemoteVehicle subtype with no behaviour of its own, built from an existing vehicle or
 * an XML element and passing either, with the file sync service, to the base class.
 */
using System.Xml.Linq;

using ElleVo.Framework.Framework;
using ElleVo.Vehicles;
using ElleVo.Vehicles.Models;

namespace ElleVo.Vehicles
{
    class RemoteTelemetryVehicle : RemoteVehicle
    {
        /// <summary>
        /// Builds the instance through the vehicle-based constructor below.
        /// </summary>
        public static RemoteTelemetryVehicle CreateForRemoteRealTimeVehicle(RealTimeVehicle vehicle, IFileSyncService fileSyncService, bool isController)
        {
            return new RemoteTelemetryVehicle(vehicle, fileSyncService);
        }

        public RemoteTelemetryVehicle(Vehicle other, IFileSyncService fileSyncService) : base(other, fileSyncService)
        {
        }

        public RemoteTelemetryVehicle(XElement element, IFileSyncService fileSyncService) : base(element, fileSyncService)
        {
        }
    }
}
