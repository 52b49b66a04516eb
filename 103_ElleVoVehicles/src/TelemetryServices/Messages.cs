/*
 * Defines the comma-separated telemetry payloads for vehicle positions. PositionMessage holds a
 * vehicle id, a 2D geographic position, heading, pitch, roll and east and north velocity, and can
 * both parse these from a received line and format them back. PublishPosition tags its payload
 * "PP". PositionResponse tags its payload "QP", the same prefix QueryPosition uses for the
 * request, which carries only the vehicle id. Any field that is missing, empty or unparsable
 * becomes that type's Invalid value, and any Invalid value is written as an empty field, so
 * invalid fields survive a format-and-parse round trip.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NetworkService.SerialTelemetry.Models;
using System;
using System.Globalization;

namespace ElleVo.Vehicles.TelemetryServices
{
    internal abstract class PositionMessage : IPositionMessage, IMessageBody
    {
        public abstract string FormatPayload();

        protected PositionMessage(Guid vehicleId, Geographic2D geographic2D, Angle heading, Angle pitch, Angle roll, Speed velocityEast, Speed velocityNorth)
        {
            VehicleId = vehicleId;
            Geographic2D = geographic2D;
            Heading = heading;
            Pitch = pitch;
            Roll = roll;
            VelocityEast = velocityEast;
            VelocityNorth = velocityNorth;
        }

        protected PositionMessage(string response)
        {
            // Splitting on '\r' as well as ',' keeps a trailing carriage return out of the last
            // number. Field 0 is the message id, which is not checked here. Field 1 is the vehicle
            // id, and fields 2 to 8 are latitude, longitude, heading, pitch, roll, east velocity
            // and north velocity.
            var parts = response.Split(new char[] { ',', '\r' });

            if (parts.Length < 2)
            {
                throw new FormatException("Position message has no vehicle id");
            }

            VehicleId = TelemetryExtensions.GuidFromWireFormat(parts[1]);

            // Latitude and longitude are used only as a pair. If either is absent or unparsable,
            // the whole position is Invalid. Otherwise it is built in the working geographic CRS
            // taken from Geodesy.
            if (TryParseField(parts, 2, out double lat) && TryParseField(parts, 3, out double lon))
            {
                Geographic2D = new Geographic2D(lat, lon, Geodesy.Instance.Working.Geog2DCrsCode);
            }
            else
            {
                Geographic2D = Geographic2D.Invalid;
            }

            if (TryParseField(parts, 4, out double heading))
            {
                Heading = new Angle(heading, AngleUnit.Degree);
            }
            else
            {
                Heading = Angle.Invalid;
            }

            if (TryParseField(parts, 5, out double pitch))
            {
                Pitch = new Angle(pitch, AngleUnit.Degree);
            }
            else
            {
                Pitch = Angle.Invalid;
            }

            if (TryParseField(parts, 6, out double roll))
            {
                Roll = new Angle(roll, AngleUnit.Degree);
            }
            else
            {
                Roll = Angle.Invalid;
            }

            if (TryParseField(parts, 7, out double velocityEast))
            {
                VelocityEast = Speed.FromMetersPerSecond(velocityEast);
            }
            else
            {
                VelocityEast = Speed.Invalid;
            }

            if (TryParseField(parts, 8, out double velocityNorth))
            {
                VelocityNorth = Speed.FromMetersPerSecond(velocityNorth);
            }
            else
            {
                VelocityNorth = Speed.Invalid;
            }
        }

        /// <summary>
        /// Succeeds only when the index exists, the text is non-empty and the text parses as a
        /// number under the invariant culture. For example, in "PP,id,51.5,,90", index 2 gives
        /// 51.5, index 3 is empty and fails, index 4 gives 90, and index 5 is out of range and
        /// fails.
        /// </summary>
        private static bool TryParseField(string[] parts, int index, out double value)
        {
            value = 0;
            return index < parts.Length
                && !string.IsNullOrEmpty(parts[index])
                && double.TryParse(parts[index], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value);
        }

        public Guid VehicleId { get; set; }
        public Geographic2D Geographic2D { get; set; }
        public Angle Heading { get; set; }
        public Angle Pitch { get; set; }
        public Angle Roll { get; set; }
        public Speed VelocityEast { get; set; }
        public Speed VelocityNorth { get; set; }

        /// <summary>
        /// Writes nine fields in the order the parsing constructor reads them. Latitude and
        /// longitude get at most seven decimals, angles one and velocities four. For example, a
        /// heading of 12.36 degrees becomes "12.4", and an invalid pitch leaves an empty field
        /// between two commas.
        /// </summary>
        public string FormatPayload(string messageId)
        {
            return string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8}",
                messageId,
                VehicleId.ToWireFormat(),
                Geographic2D.Lat.IsInvalid ? string.Empty : Geographic2D.Lat.DecimalDegrees.ToString("0.#######", CultureInfo.InvariantCulture),
                Geographic2D.Lon.IsInvalid ? string.Empty : Geographic2D.Lon.DecimalDegrees.ToString("0.#######", CultureInfo.InvariantCulture),
                Heading.IsInvalid ? string.Empty : Heading.DecimalDegrees.ToString("0.#", CultureInfo.InvariantCulture),
                Pitch.IsInvalid ? string.Empty : Pitch.DecimalDegrees.ToString("0.#", CultureInfo.InvariantCulture),
                Roll.IsInvalid ? string.Empty : Roll.DecimalDegrees.ToString("0.#", CultureInfo.InvariantCulture),
                VelocityEast.IsInvalid ? string.Empty : VelocityEast.MetresPerSecond.ToString("0.####", CultureInfo.InvariantCulture),
                VelocityNorth.IsInvalid ? string.Empty : VelocityNorth.MetresPerSecond.ToString("0.####", CultureInfo.InvariantCulture));
        }
    }

    internal class PositionResponse : PositionMessage
    {
        public PositionResponse(Guid vehicleId, Geographic2D geographic2D, Angle heading, Angle pitch, Angle roll, Speed velocityEast, Speed velocityNorth)
             : base(vehicleId, geographic2D, heading, pitch, roll, velocityEast, velocityNorth)
        {
            
        }

        public PositionResponse(string response)
           : base(response)
        {
        }

        /// <summary>
        /// Responses reuse "QP", the QueryPosition message id, so a reply and a request share a
        /// prefix and are told apart only by which handler receives them.
        /// </summary>
        public override string FormatPayload()
        {
            return FormatPayload("QP");
        }
    }

    internal class PublishPosition : PositionMessage
    {
        public PublishPosition(Guid vehicleId, Geographic2D geographic2D, Angle heading, Angle pitch, Angle roll, Speed velocityEast, Speed velocityNorth)
            : base(vehicleId, geographic2D, heading, pitch, roll, velocityEast, velocityNorth)
        {
        }

        public PublishPosition(string response)
            : base(response)
        {
        }

        public override string FormatPayload()
        {
            return FormatPayload(MessageId);
        }

        public const string MessageId = "PP";
    }

    internal class QueryPosition : IMessageBody
    {
        public QueryPosition(Guid vehicleId)
        {
            VehicleId = vehicleId;
        }

        /// <summary>
        /// Only the first two fields are read, and anything after the vehicle id is ignored.
        /// </summary>
        public QueryPosition(string message)
        {
            var parts = message.Split(new char[] { ',', '\r' });

            if (parts.Length < 2)
            {
                throw new FormatException("Query message has no vehicle id");
            }

            VehicleId = TelemetryExtensions.GuidFromWireFormat(parts[1]);
        }

        public Guid VehicleId { get; set; }

        public string FormatPayload()
        {
            return string.Format("{0},{1}",
                MessageId,
                new ShortGuid(VehicleId).Value);
        }

        public const string MessageId = "QP";
    }
}
