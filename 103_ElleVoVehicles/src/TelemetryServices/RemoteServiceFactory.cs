/*
 * Creates the remote-side vehicle telemetry service. Each CreateService call returns a new
 * RemoteVehicleService over the shared vehicle service, which the constructor requires to be
 * non-null. The class also holds a routine that merges remote vehicles loaded from the project
 * into that service.
 */
using ElleVo.Common.Helpers;
using ElleVo.NetworkService.SerialTelemetry.Models;
using System;
using System.Linq;

namespace ElleVo.Vehicles.TelemetryServices
{
    internal class RemoteServiceFactory : IRemoteServiceFactory
    {
        public RemoteServiceFactory(IVehicleService vehicleService)
        {
            this.vehicleService = vehicleService ?? throw new ArgumentNullException();
        }

        public IRemoteService CreateService()
        {
            return new RemoteVehicleService(vehicleService);
        }

        private void LoadVehiclesFromFile()
        {
            // The argument here is false, where the master factory passes true. Vehicles already
            // present by Id are skipped, and a failing Add is traced and skipped.
            var remoteVehicles = VehicleModule.LoadRemoteVehiclesFromProject(false);

            if (remoteVehicles.Any())
            {
                foreach (var remoteVehicle in remoteVehicles)
                {
                    if (!vehicleService.Vehicles.Any(i => i.Id == remoteVehicle.Id))
                    {
                        try
                        {
                            vehicleService.Add(remoteVehicle, false);
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.Trace.WriteLine(ex.Message);

                            continue;
                        }
                    }
                }
            }
        }

        private readonly IVehicleService vehicleService;
    }
}
