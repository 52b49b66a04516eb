/*
 * Defines the sensor error states and two sensor flag sets whose bit layouts differ.
 */
using System;
using ElleVo.Common.Types;
using ElleVo.Common.Units;

namespace ElleVo.Acoustics.Models
{
    public enum SensorError
    {
        /// <summary>
        /// None is zero, so a default SensorError means no error.
        /// </summary>
        None,

        AgeOlderThan60s,

        OutOfRange,

        NoAgeAndOutOfRange,

        DecodeError
    }

    [Flags]
    public enum SensorType
    {
        /// <summary>
        /// Bit 0 is unused here, so Inclination starts at 2 and HeadingRollPitch is 32.
        /// </summary>
        None                = 0b000000_0000_0000,
        Inclination         = 0b000000_0000_0010,
        Temperature         = 0b000000_0000_0100,
        Pressure            = 0b000000_0000_1000,
        SoundVelocity       = 0b000000_0001_0000,
        HeadingRollPitch    =  0b00_0000_0010_0000

    }

    /// <summary>
    /// Gyro takes bit 0, so same-named members differ from SensorType, for example Pressure is 4
    /// here but 8 there, and a plain cast between the two mixes them up.
    /// </summary>
    [Flags]
    public enum FixedStatusSensors
    {
        None        = 0b000000_0000_0000_0000_0000_0000,
        Gyro        = 0b000000_0000_0000_0000_0000_0001,
        Inc         = 0b000000_0000_0000_0000_0000_0010,
        Pressure    = 0b000000_0000_0000_0000_0000_0100,
        Temperature = 0b000000_0000_0000_0000_0000_1000,
        SoundVelocity = 0b000000_0000_0000_0000_0001_0000
    }
}
