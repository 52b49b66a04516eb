/*
 * A 16-bit status word in which each member is a single bit, so several members can be set at
 * once.
 */
using System;

namespace ElleVo.IO.Lodestar.Models
{
    /// <summary>
    /// Flags lets values combine: 0x0804 reads as AltitudeInvalid plus GPSNotUsed.
    /// </summary>
    [Flags]
    public enum LongNavigationDataStatus : ushort
    {
        OrientationStatus = 0x0001,
        PosStatus = 0x0002,
        AltitudeInvalid = 0x0004,
        Unknown1 = 0x0008,
        OrientationSource = 0x0010,
        SubseaUSBLNotUsed = 0x0020,
        DepthNotUsed = 0x0040,
        DVLNotUsed = 0x0080,
        LBLNotUsed = 0x0100,
        ZUPTNotUsed = 0x0200,
        XPOSNotUsed = 0x0400,
        /// <summary>
        /// Only GPSNotUsed carries display text.
        /// </summary>
        [System.ComponentModel.Description("GPS not used")]
        GPSNotUsed = 0x0800,
        ZMDNotUsed = 0x1000,
        USBLNotUsed = 0x2000,
        Unknown2 = 0x4000,
        Unknown3 = 0x8000
    }
}
