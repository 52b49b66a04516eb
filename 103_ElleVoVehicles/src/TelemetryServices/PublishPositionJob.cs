/*
 * Runs one publish step for a local vehicle. Each OnDoWork reads the vehicle's current rigid-body
 * state and broadcasts its position, attitude and velocity through the command interface, but
 * skips the broadcast when the position is invalid.
 */
using ElleVo.NetworkService.DataLinks.Models;
using System;
using System.Threading;

namespace ElleVo.Vehicles.TelemetryServices
{
    internal class PublishPositionJob : Job
    {
        public PublishPositionJob(Vehicle vehicle, ICommandInterface commandInterface, Action onCompleted, Action<Exception> onError) : base(onCompleted, onError)
        {
            if (vehicle is null)
            {
                throw new ArgumentNullException();
            }

            this.commandInterface = commandInterface;

            Vehicle = vehicle;
        }

        public Vehicle Vehicle { get; protected set; }

        protected override void OnDoWork(CancellationToken cancellationToken)
        {
            var state = Vehicle.RigidBodyState;

            // An invalid position sends nothing and throws nothing.
            if (state.Geographic2D.IsValid)
            {
                commandInterface.PublishPosition(Vehicle.Id, state.Geographic2D, state.Heading, state.Pitch, state.Roll, state.VelocityEast, state.VelocityNorth);
            }
        }

        ICommandInterface commandInterface;
    }
}
