/*
 * Bit flags for unit status, held in 16 bits so that one ushort can carry several at once. Each
 * named bit except the reserved ones has Description text.
 */
using System;
using System.ComponentModel;

namespace ElleVo.IO.InertialLabs.MruOpvt
{
    /// <summary>
    /// Because of Flags, ToString lists combined members. For example, GyroscopeUnit | Electronics
    /// is 4 + 32 = 36 and prints both names.
    /// </summary>
    [Flags]
    public enum UnitStatus : ushort
    {
        None = 0,
        [Description("Initial Alignment")]
        InitialAlignment = 1 << 0,
        [Description("MRU Parameters")]
        MRUParameters = 1 << 1,
        [Description("Gyroscope Unit")]
        GyroscopeUnit = 1 << 2,
        [Description("Accelerometer Unit")]
        AccelerometerUnit = 1 << 3,
        [Description("Magnetometer Unit")]
        MagnetometerUnit = 1 << 4,
        [Description("Electronics")]
        Electronics = 1 << 5,
        [Description("GNSS receiver")]
        GNSSReceiver = 1 << 6,
        /// <summary>
        /// Bits 7 and 15 are named Reserved and Reserved1 and carry no Description.
        /// </summary>
        Reserved = 1 << 7,
        [Description("Supply Voltage Low")]
        SupplyVoltageLow = 1 << 8,
        [Description("Supply Voltage High")]
        SupplyVoltageHigh = 1 << 9,
        [Description("X-Angular Rate")]
        AngularRateX = 1 << 10,            
        [Description("Y-Angular Rate")]
        AngularRateY = 1 << 11,
        [Description("Z-Angular Rate")]
        AngularRateZ = 1 << 12,
        [Description("Large Magnetic Field Detect")]
        LargeMagneticFieldDetect = 1 << 13,
        [Description("Environmental Temperature")]
        EnvironmentalTemperature = 1 << 14,
        Reserved1 = 1 << 15,
    }
}
