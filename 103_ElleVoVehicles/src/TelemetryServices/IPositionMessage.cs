/*
 * Declares the internal read-only shape of a position message, holding the same values
 * ICommandInterface.PublishPosition takes: vehicle Guid, 2D position, attitude and velocities.
 */
#region Using Directives

using System;

using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

#endregion

namespace ElleVo.Vehicles.TelemetryServices
{
    internal interface IPositionMessage
    {
        Guid VehicleId { get; }

        Geographic2D Geographic2D { get; }

        Angle Heading { get; }

        Angle Pitch { get; }

        Angle Roll { get; }

        Speed VelocityEast { get; }

        Speed VelocityNorth { get; }
    }
}
