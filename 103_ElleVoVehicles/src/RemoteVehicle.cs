using System;
using System.Collections.Generic;
using System.Xml.Linq;

using ElleVo.Framework.Framework;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Vehicles
{
    /// <summary>
    /// A vehicle owned by another station: its configuration comes from the network share and its
    /// state from the published body states, so it starts no feeds of its own.
    /// </summary>
    public class RemoteVehicle : Vehicle
    {
        public static RemoteVehicle CreateFromNetwork(XElement element, IFileSyncService fileSyncService)
        {
            return new RemoteVehicle(element, fileSyncService);
        }

        public RemoteVehicle(Vehicle other, IFileSyncService fileSyncService) : base(other.Id, fileSyncService)
        {
            UpdateFrom(other);
        }

        public RemoteVehicle(XElement element, IFileSyncService fileSyncService) : base(element, fileSyncService)
        {
        }

        public void UpdateVehicleState(BodyStateObs bodyState, Dictionary<string, string> additionalData = null)
        {
            SetAdditionalData(additionalData);
            UpdateBodyState(bodyState, true);
        }
    }
}
