/*
 * Adapts the telemetry control to the vehicle command interface. QueryPosition sends a
 * QueryPosition command and parses the reply payload as a PositionResponse. PublishPosition wraps
 * the values in a PublishPosition body and broadcasts it without expecting a reply.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.NetworkService.SerialTelemetry.Models;
using System;

namespace ElleVo.Vehicles.TelemetryServices
{
    internal class TelemetryCommandInterface : ICommandInterface
    {
        public TelemetryCommandInterface(ITelemetryControl telemetryControl)
        {
            this.telemetryControl = telemetryControl;
        }

        public IPositionMessage QueryPosition(Guid vehicleId)
        {
            var command = new TelemetryCommand(new QueryPosition(vehicleId));

            // The reply must be a TelemetryMessage or the cast throws, and a payload with no
            // vehicle id field makes the PositionResponse constructor throw FormatException.
            var response = (TelemetryMessage)telemetryControl.SendCommand(command);

            return new PositionResponse(response.MessageBodyPayload);
        }

        public void PublishPosition(Guid vehicleId, Geographic2D geographic2D, Angle heading, Angle pitch, Angle roll, Speed velocityEast, Speed velocityNorth)
        {
            var publishPosition = new PublishPosition(vehicleId, geographic2D, heading, pitch, roll, velocityEast, velocityNorth);

            var broadcast = new TelemetryBroadcast(publishPosition);

            telemetryControl.BroadcastMessage(broadcast);
        }

        private ITelemetryControl telemetryControl;
    }
}
