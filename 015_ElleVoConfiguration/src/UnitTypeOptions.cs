/*
 * Bit flags for unit types, one bit each, so several can be combined in one value.
 */
using System;

namespace ElleVo.Configuration
{
    /// <summary>
    /// Unit types whose rows the preferences page shows.
    /// </summary>
    [Flags]
    public enum UnitTypeOptions
    {
        None = 0,
        Distance = 1 << 0,
        Speed = 1 << 1,
        SoundVelocity = 1 << 2,
        Force = 1 << 3,
        Torque = 1 << 4,
        Pressure = 1 << 5,
        Density = 1 << 6,
        LinearAcceleration = 1 << 7,
        AngularVelocity = 1 << 8,
        AngularAcceleration = 1 << 9,
        /// <summary>
        /// All ORs bits 0 through 9, giving 1023; a new member left out here is not included in
        /// All.
        /// </summary>
        All = Distance | Speed | SoundVelocity | Force | Torque | Pressure | Density | LinearAcceleration | AngularVelocity | AngularAcceleration,
    }
}
