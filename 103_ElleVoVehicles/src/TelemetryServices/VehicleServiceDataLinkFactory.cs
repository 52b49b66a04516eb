/*
 * Chooses the data link for a vehicle: a RemoteTelemetryVehicle gets a VehicleStateSubscriber that
 * polls its position, and any other vehicle gets a VehicleStatePublisher.
 */
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.SerialTelemetry.Models;

namespace ElleVo.Vehicles.TelemetryServices
{
    internal static class VehicleServiceDataLinkFactory
    {
        public static IMasterDataLink CreateForVehicle(Vehicle vehicle, ICommandInterface commandInterface, IJobRunner jobRunner)
        {
            if (vehicle is RemoteTelemetryVehicle remoteVehicle)
            {
                return new VehicleStateSubscriber(remoteVehicle, commandInterface, jobRunner);
            }

            return new VehicleStatePublisher(vehicle, commandInterface, jobRunner);
        }
    }
}
