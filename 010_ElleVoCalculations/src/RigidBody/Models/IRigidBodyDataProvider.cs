/*
 * Rigid-body data provider that builds on the full-context data source and returns one observation
 * per quantity: position, elevation, heading, pitch and roll, linear and angular velocity, and
 * heave.
 */
using System;

using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.RigidBody.Models
{
#nullable enable
    public interface IRigidBodyDataProvider : IFullContextDataSource
    {
        /// <summary>
        /// Both time arguments default to null, so callers may omit them; every getter here follows
        /// this pattern and returns a non-nullable observation.
        /// </summary>
        Geographic2DObservation GetGeographic2DObservation(TimeSpan? systemTime = null, TimeSpan? maxAge = null);

        ElevationObservation GetElevationObservation(TimeSpan? systemTime = null, TimeSpan? maxAge = null);

        HeadingObservation GetHeadingObservation(TimeSpan? systemTime = null, TimeSpan? maxAge = null);
        PitchRollObservation GetPitchRollObservation(TimeSpan? systemTime = null, TimeSpan? maxAge = null);

        LinearVelocityObservation GetLinearVelocityObservation(TimeSpan? systemTime = null, TimeSpan? maxAge = null);
        AngularVelocityObservation GetAngularVelocityObservation(TimeSpan? systemTime = null, TimeSpan? maxAge = null);

        HeaveObservation GetHeaveObservation(TimeSpan? systemTime = null, TimeSpan? maxAge = null);
    }

#nullable restore
}
