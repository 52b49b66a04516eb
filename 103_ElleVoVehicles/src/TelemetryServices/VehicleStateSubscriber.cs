/*
 * Polls one remote vehicle on a reliable periodic schedule. Each cycle, CreateJob builds a
 * QueryPositionJob that asks for the vehicle's position and applies it, reporting back through
 * HandleJobCompleted and HandleJobException.
 */
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.SerialTelemetry.Models;
using System;

namespace ElleVo.Vehicles.TelemetryServices
{
    internal class VehicleStateSubscriber : ReliablePeriodicDataLink
    {
        public VehicleStateSubscriber(RemoteVehicle vehicle, ICommandInterface commandInterface, IJobRunner jobRunner)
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

            // Limit polling to once every 2.5 seconds
            updateInterval = TimeSpan.FromSeconds(2.5);

            traceSuccess = false;
            traceFailure = true;

            Vehicle = vehicle;
            // LoadTimer runs last, after Vehicle and commandInterface are assigned, because
            // CreateJob reads both when it builds each job.
            LoadTimer();
        }

        public override Guid Id => vehicle.Id;

        public override string Name => vehicle.Name + " Subscriber";

        public override string Description => vehicle.Description;

        protected override Job CreateJob()
        {
            return new QueryPositionJob(Vehicle, commandInterface, HandleJobCompleted, HandleJobException);
        }

        public RemoteVehicle Vehicle
        {
            get => vehicle;

            protected set
            {
                if (vehicle != value)
                {
                    vehicle = value;
                }
            }
        }

        protected override void OnCleanup()
        {
            // The vehicle is cleared before the base cleanup runs. Id, Name and Description read
            // this field, so they cannot be used after cleanup.
            Vehicle = null;
            base.OnCleanup();
        }

        private RemoteVehicle vehicle;
        private ICommandInterface commandInterface;
    }
}
