/*
 * Keeps one data link per vehicle on the master side of the serial telemetry network. LoadAsync
 * creates a link for every vehicle already in the vehicle service, then subscribes to collection
 * changes so that added vehicles get a link and removed vehicles lose theirs. UnloadAsync
 * unsubscribes and removes every link. Links come from VehicleServiceDataLinkFactory, which picks
 * a subscriber for remote telemetry vehicles and a publisher for any other vehicle, and all links
 * share the command interface and job runner given to the constructor.
 */
using ElleVo.Common.Helpers;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.SerialTelemetry.Models;
using ElleVo.Vehicles.Events;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ElleVo.Vehicles.TelemetryServices
{
    internal class MasterVehicleService : SerialNetworkServiceClient
    {
        public MasterVehicleService(IVehicleService vehicleService, ICommandInterface commandInterface, IJobRunner jobRunner)
             : base(new UniqueName(ServiceId, ServiceName, ServiceDescription), jobRunner)
        {
            if (vehicleService is null)
            {
                throw new ArgumentNullException();
            }

            if (commandInterface is null)
            {
                throw new ArgumentNullException();
            }

            this.vehicleService = vehicleService;
            this.commandInterface = commandInterface;
        }

        /// <summary>
        /// Errors while building or removing a link are swallowed, so one bad vehicle never breaks
        /// the event. Every event, whatever its type, ends with NotifyConfigChanged.
        /// </summary>
        private void OnVehicleCollectionChanged(object sender, VehicleCollectionChangedEventArgs e)
        {
            switch (e.EventType)
            {
                case VehicleCollectionChangedEventType.Added:
                    try
                    {
                        var dataLink = VehicleServiceDataLinkFactory.CreateForVehicle(e.Vehicle, commandInterface, JobRunner);

                        if (dataLink != null)
                        {
                            AddDataLink(dataLink);
                        }
                    }
                    catch { }
                    break;

                case VehicleCollectionChangedEventType.Removed:
                    try
                    {
                        // Links are matched to the removed vehicle by reference, and the loop
                        // stops at the first match. So at most one link is removed per event, and
                        // DataLinks is not enumerated any further after it changes.
                        foreach (var dataLink in DataLinks)
                        {
                            if (dataLink is VehicleStatePublisher statePublisher)
                            {
                                if (statePublisher.Vehicle == e.Vehicle)
                                {
                                    RemoveDataLink(dataLink);
                                    break;
                                }
                            }
                            else if (dataLink is VehicleStateSubscriber stateSubscriber)
                            {
                                if (stateSubscriber.Vehicle == e.Vehicle)
                                {
                                    RemoveDataLink(dataLink);
                                    break;
                                }
                            }
                        }
                    }
                    catch { }
                    break;

                case VehicleCollectionChangedEventType.Updated:
                    // The data link keeps a reference to the vehicle and handles subsequent updates
                    break;

                default:
                    break;
            }

            NotifyConfigChanged();
        }

        public override Task LoadAsync()
        {
            foreach (var vehicle in vehicleService.Vehicles)
            {
                // A failure for one vehicle is swallowed so the remaining vehicles still get
                // links.
                try
                {
                    var dataLink = VehicleServiceDataLinkFactory.CreateForVehicle(vehicle, commandInterface, JobRunner);

                    if (dataLink != null)
                    {
                        AddDataLink(dataLink);
                    }
                }
                catch { }
            }

            // Subscribing only after the initial links exist means vehicles present at load time
            // are linked by the loop above, not by an Added event.
            vehicleService.CollectionChanged += OnVehicleCollectionChanged;

            return Task.CompletedTask;
        }

        public override Task UnloadAsync()
        {
            vehicleService.CollectionChanged -= OnVehicleCollectionChanged;

            // ToList copies the links first, so removing them does not alter the sequence being
            // iterated.
            foreach (var dataLink in DataLinks.ToList())
            {
                RemoveDataLink(dataLink);
            }

            return Task.CompletedTask;
        }

        private static readonly Guid ServiceId = new("4F57BB61-DF5D-4B14-B5AE-8786BEF49D52");
        private const string ServiceName = "Vehicle service";
        private const string ServiceDescription = "Vehicle service";

        private readonly IVehicleService vehicleService;
        private readonly ICommandInterface commandInterface;
    }
}
