/*
 * Polls one remote vehicle. OnDoWork asks the command interface for that vehicle's position. When
 * the reply is for the same vehicle and holds a valid position, it is fed to the vehicle as a
 * body-state observation stamped with the current system time.
 */
using ElleVo.NetworkService.DataLinks.Models;
using System;
using System.Threading;

namespace ElleVo.Vehicles.TelemetryServices
{
    internal class QueryPositionJob : Job
    {
        public QueryPositionJob(RemoteVehicle vehicle, ICommandInterface commandInterface, Action onCompleted, Action<Exception> onError) : base(onCompleted, onError)
        {
            if (vehicle is null)
            {
                throw new ArgumentNullException();
            }

            this.commandInterface = commandInterface;

            Vehicle = vehicle;
        }

        public RemoteVehicle Vehicle { get; protected set; }

        protected override void OnDoWork(CancellationToken cancellationToken)
        {
            var positionResponse = commandInterface.QueryPosition(Vehicle.Id);

            // A reply for a different vehicle, or one with an invalid position, throws instead of
            // updating, so the failure leaves the job as an exception rather than as wrong state
            // on the vehicle.
            if (positionResponse.VehicleId == Vehicle.Id)
            {
                if (positionResponse.Geographic2D.IsValid)
                {
                    Vehicle.UpdateVehicleState(positionResponse.ToBodyStateObs(Common.Time.TimeController.SystemNow));
                }
                else
                {
                    throw new ArgumentException("Invalid position received");
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException("Incorrect vehicle responded");
            }
        }

        ICommandInterface commandInterface;
    }
}
