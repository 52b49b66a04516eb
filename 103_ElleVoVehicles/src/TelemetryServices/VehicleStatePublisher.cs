/*
 * Represents a local vehicle as a publishing data link on the master service. It takes its Id,
 * Name and Description from the vehicle and listens to the vehicle's StateChanged event from
 * construction until OnCleanup.
 */
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.SerialTelemetry.Models;
using System;

namespace ElleVo.Vehicles.TelemetryServices
{
    internal partial class VehicleStatePublisher : PublishingDataLink
    {
        public VehicleStatePublisher(Vehicle vehicle, ICommandInterface commandInterface, IJobRunner jobRunner)
            : base(jobRunner)
        {
            if (vehicle is null)
            {
                throw new ArgumentNullException();
            }

            if (commandInterface is null)
            {
                throw new ArgumentNullException();
            }

            this.commandInterface = commandInterface;

            // Publish every 2.5 seconds
            updateInterval = TimeSpan.FromSeconds(2.5);

            Vehicle = vehicle;

            // Through this subscription the vehicle's event holds a reference to the publisher, so
            // OnCleanup must run to detach it.
            Vehicle.StateChanged += OnVehicleStateChanged;
        }

        public override Guid Id => Vehicle.Id;

        public override string Name => Vehicle.Name + " Publisher";

        public override string Description => Vehicle.Description;

        public Vehicle Vehicle { get; private set; }

        protected override void OnCleanup()
        {
            Vehicle.StateChanged -= OnVehicleStateChanged;
        }

        private readonly ICommandInterface commandInterface;
    }
}
