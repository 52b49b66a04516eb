/*
 * Creates the master-side vehicle telemetry service. Each CreateService call wraps the given
 * telemetry control in a new TelemetryCommandInterface and returns a fresh MasterVehicleService
 * bound to the shared vehicle service and the job runner. The class also holds a routine that
 * merges remote vehicles loaded from the project into the vehicle service.
 */
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.SerialTelemetry.Models;
using System;
using System.Linq;

namespace ElleVo.Vehicles.TelemetryServices
{
    internal class MasterServiceFactory : IMasterServiceFactory
    {
        public MasterServiceFactory(IVehicleService vehicleService)
        {
            if (vehicleService is null)
            {
                throw new ArgumentNullException();
            }

            this.vehicleService = vehicleService;
        }

        public SerialNetworkServiceClient CreateService(ITelemetryControl telemetryControl, IJobRunner jobRunner)
        {
            return new MasterVehicleService(vehicleService, new TelemetryCommandInterface(telemetryControl), jobRunner);
        }

        private void LoadVehiclesFromFile()
        {
            // Vehicles whose Id already exists in the service are skipped, and a vehicle whose Add
            // throws is traced and skipped so the rest still load.
            var remoteVehicles = VehicleModule.LoadRemoteVehiclesFromProject(true);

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
