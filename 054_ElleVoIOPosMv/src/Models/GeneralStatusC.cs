/*
 * Decodes a 32-bit general status word into flags for gimbal, DMI and ZUPD inputs, corrections in
 * use, IIN aiding modes and individual correction message types received. Set bits combine, so
 * 0x00000060 reads as PositionFixInUse | RTCMDifferentialCorrectionsInUse.
 */
using System;
using System.ComponentModel;

namespace ElleVo.IO.PosMv.Models;

/// <summary>
/// Describes General Status of C ( 32 bits)
/// </summary>
[Flags]
public enum GeneralStatusC : uint
{
    None = 0,
    GimbalInputON = 1 << 0,
    GimbalDataInUse = 1 << 1,
    DMIDataInUse = 1 << 2,
    ZUPDProcessingEnabled = 1 << 3,
    ZUPDInUse = 1 << 4,
    PositionFixInUse = 1 << 5,
    RTCMDifferentialCorrectionsInUse = 1 << 6,
    /// <summary>
    /// Description attributes give spaced labels to code that reads them through reflection;
    /// ToString and Enum.Parse still use the member names.
    /// </summary>
    [Description("RTCM RTK Messages In Use")]
    RTCMRTKMessagesInUse = 1 << 7,
    [Description("RTCA RTK Messages In Use")]
    RTCARTKMessagesInUse = 1 << 8,
    [Description("CMR RTK Messages In Use")]
    CMRRTKMessagesInUse = 1 << 9,
    IINInDRMode = 1 << 10,
    IINGPSAidingIsLooselyCoupled = 1 << 11,
    IINInCAGPSAidedMode = 1 << 12,
    [Description("IIN In RTCM DGPS Aided Mode")]
    IINInRTCMDGPSAidedMode = 1 << 13,
    IINInCodeDGPSAidedMode = 1 << 14,
    IINInFloatRTKAidedMode = 1 << 15,
    IINInWideLaneRTKAidedMode = 1 << 16,
    IINInNarrowLaneRTKAidedMode = 1 << 17,
    ReceivedRTCMType1Message = 1 << 18,
    ReceivedRTCMType3Message = 1 << 19,
    ReceivedRTCMType9Message = 1 << 20,
    ReceivedRTCMType18Messages = 1 << 21,
    ReceivedRTCMType19Messages = 1 << 22,
    ReceivedCMRType0Message = 1 << 23,
    ReceivedCMRType1Message = 1 << 24,
    ReceivedCMRType2Message = 1 << 25,
    ReceivedCMRType94Message = 1 << 26,
    [Description("Received RTCA SCAT1 Message")]
    ReceivedRTCASCAT1Message = 1 << 27,
    Reserved28 = 1 << 28,
    Reserved29 = 1 << 29,
    /// <summary>
    /// Reserved bits 28 to 31 keep names so any raw value prints as flag names, and bit 31 needs
    /// the unsigned literal.
    /// </summary>
    Reserved30 = 1u << 30,
    Reserved31 = 1u << 31,
}
