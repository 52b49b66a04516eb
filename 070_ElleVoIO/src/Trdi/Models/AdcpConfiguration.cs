/*
 * Names frequency, beam, sensor and orientation bit patterns of a configuration word for [Flags]
 * tests; Freq75Khz and SensorConfig1 equal zero, so they set no bits.
 */
using System;

namespace ElleVo.IO.Trdi.Models
{
    [Flags]
    public enum AdcpConfiguration
    {
        Freq75Khz = 0b000000,
        Freq150Khz = 0b0000001,
        Freq300Khz = 0b010000,
        Freq600Khz = 0b010001,
        Freq1200Khz = 0b0100000000,
        Freq2400Khz = 0b0100000001,
        ConvexBeam = 0b0001000000000000,
        SensorConfig1 = 0b000000000,
        SensorConfig2 = 0b00000000010000000000000000,
        SensorConfig3 = 0b00000000100000000000000000000,
        XdrHdAttached = 0b00000001000000000000000000000000,
        UpFacingBeam = 0b00010000000000000000000000000000,
    }
}
