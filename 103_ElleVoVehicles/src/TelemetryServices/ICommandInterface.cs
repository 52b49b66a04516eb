/*
 * Declares an internal interface that queries a position message for a vehicle Guid and publishes
 * a position with heading, pitch, roll and east and north velocities.
 */
#region Using Directives

using System;

using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

#endregion

namespace ElleVo.Vehicles.TelemetryServices
{
    internal interface ICommandInterface
    {
        IPositionMessage QueryPosition(Guid vehicleId);

        void PublishPosition(Guid vehicleId, Geographic2D geographic2D, Angle heading, Angle pitch, Angle roll,
            Speed velocityEast, Speed velocityNorth);
    }
}
