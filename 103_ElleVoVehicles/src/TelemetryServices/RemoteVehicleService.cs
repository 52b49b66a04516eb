/*
 * Handles the remote end of the vehicle position exchange by reacting to text messages from the
 * serial telemetry layer. Broadcast "PP" messages and "QP" responses are parsed into position
 * messages and applied to the matching RemoteVehicle as body-state observations. "QP" commands are
 * answered with the current state of the matching RealTimeVehicle. Each handler returns true when
 * it recognises the prefix, even if no vehicle matched, and records a status text and time.
 * ToBodyStateObs turns any position message into the observation the vehicles consume.
 */
using Caliburn.Micro;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Configuration;
using ElleVo.NavViewCore.Observations;
using ElleVo.NetworkService.SerialTelemetry.Models;
using System;

namespace ElleVo.Vehicles.TelemetryServices
{
    internal class RemoteVehicleService : RemoteSerialService
    {
        public RemoteVehicleService(IVehicleService vehicleService)
        {
            if (vehicleService is null)
            {
                throw new ArgumentNullException();
            }

            this.vehicleService = vehicleService;
            // The project configuration is resolved from the Caliburn.Micro IoC container at
            // construction, so the container must be set up before this service is created. It
            // supplies the stale-data age used when answering queries.
            projectConfiguration = IoC.Get<IProjectConfiguration>();
        }

        public override bool HandleBroadcastMessage(string msg)
        {
            if (msg.StartsWith(PublishPosition.MessageId))
            {
                var publishVehiclePosition = new PublishPosition(msg);
                // The vehicle is looked up by id and must be a RemoteVehicle. An unknown id or
                // another vehicle type leaves everything unchanged, but the message still counts
                // as handled.
                var remoteVehicle = vehicleService.FindVehicle(v => v.Id == publishVehiclePosition.VehicleId) as RemoteVehicle;
                if (remoteVehicle is not null)
                {
                    var systemTime = TimeController.SystemNow;
                    // An invalid position is not applied, but the status text and update time are
                    // still refreshed.
                    if (publishVehiclePosition.Geographic2D.IsValid)
                    {
                        remoteVehicle.UpdateVehicleState(publishVehiclePosition.ToBodyStateObs(systemTime));

                        lastMessage = string.Format("Update {0} position", remoteVehicle.Name);
                    }
                    else
                    {
                        lastMessage = string.Format("Update {0}, inavlid position", remoteVehicle.Name);
                    }
                    lastUpateTime = systemTime;
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        public override bool HandleCommandMessage(string msg, out IMessageBody response)
        {
            response = null;

            if (msg.StartsWith(QueryPosition.MessageId))
            {
                var positionResponse = new QueryPosition(msg);
                var vehicle = vehicleService.FindVehicle(v => v.Id == positionResponse.VehicleId) as Models.RealTimeVehicle;

                if (vehicle is not null)
                {
                    var bodyState = vehicle.RigidBodyState;

                    // State older than the configured stale age is replaced by a fresh BodyState,
                    // so an outdated position is not reported as current.
                    if (bodyState.Age > projectConfiguration.OperationalParameters.StaleDataAge)
                    {
                        bodyState = new BodyState();
                    }

                    response = new PositionResponse(
                        vehicle.Id,
                        bodyState.Geographic2D,
                        bodyState.Heading,
                        bodyState.Pitch,
                        bodyState.Roll,
                        bodyState.VelocityEast,
                        bodyState.VelocityNorth);

                    lastMessage = string.Format("Respond with {0} position", vehicle.Name);
                    lastUpateTime = TimeController.SystemNow;
                }

                // True is returned for any "QP" command, and when no RealTimeVehicle matches,
                // response stays null.
                return true;
            }
            else
            {
                return false;
            }
        }

        public override bool HandleResponseMessage(string msg)
        {
            if (msg.StartsWith(QueryPosition.MessageId))
            {
                // Replies to a position query also carry the "QP" prefix, so here they are parsed
                // as full PositionResponse payloads.
                var positionResponse = new PositionResponse(msg);
                var remoteVehicle = vehicleService.FindVehicle(v => v.Id == positionResponse.VehicleId) as RemoteVehicle;
                if (remoteVehicle is not null)
                {
                    var systemTime = TimeController.SystemNow;
                    if (positionResponse.Geographic2D.IsValid)
                    {
                        remoteVehicle.UpdateVehicleState(positionResponse.ToBodyStateObs(systemTime));

                        lastMessage = string.Format("Update {0} position", remoteVehicle.Name);
                    }
                    else
                    {
                        lastMessage = string.Format("Update {0} invalid position", remoteVehicle.Name);
                    }
                    lastUpateTime = systemTime;
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        protected override void OnCleanup()
        {
        }

        public override Guid Id => ServiceId;
        public override string Name => "Vehicle Service";
        public override string Description => "Manages remote vehicle position exchange";

        private static Guid ServiceId = new ("6AE0122F-2DCC-4A5D-AE73-D26FEB6E72EB");

        private readonly IVehicleService vehicleService;
        private readonly IProjectConfiguration projectConfiguration;
    }

    internal static class PositionResponseExtensions
    {
        public static BodyStateObs ToBodyStateObs(this IPositionMessage message, TimeSpan systemTime)
        {
            // Position and a zero elevation are always added, so callers check that the position
            // is valid first. Heading is added only when valid, pitch and roll only when both are
            // valid, and velocity only when both components are valid, in the world frame with
            // zero vertical speed. For example, a message with heading 90 and an invalid roll
            // yields position, elevation and heading only.
            var observation = new BodyStateObs()
                .WithGeographic2DObservation(new Geographic2DObservation(systemTime, message.Geographic2D))
                .WithElevationObservation(new ElevationObservation(systemTime, Common.Units.Length.Zero))
                ;

            if (message.Heading.IsValid)
            {
                observation.WithHeadingObservation(new HeadingObservation(systemTime, message.Heading));
            }

            if (message.Pitch.IsValid && message.Roll.IsValid)
            {
                observation.WithPitchRollObservation(new PitchRollObservation(systemTime, message.Pitch, message.Roll));
            }

            if (message.VelocityEast.IsValid && message.VelocityNorth.IsValid)
            {
                observation.WithLinearVelocityObservation(new LinearVelocityObservation(systemTime, ReferenceFrame.World, message.VelocityEast, message.VelocityNorth, Common.Units.Speed.Zero));
            }

            return observation;
        }
    }
}
