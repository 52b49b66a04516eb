/*
 * Names every bit of a 32-bit FDIR level 1 status word cast from a raw uint. Set bits combine, so
 * 0x00000180 reads as PrimaryDataGap | PrimaryGPSPPSTimeGap.
 */
using System;
using System.ComponentModel;

namespace ElleVo.IO.PosMv.Models;

/// <summary>
/// Describes FDIR Level1 Status
/// </summary>
[Flags]
public enum FDIRLevel1Status : uint
{
    None = 0,
    /// <summary>
    /// The Description attributes hold spaced labels for code that reads them through reflection;
    /// ToString still returns the bare member name.
    /// </summary>
    [Description("IMU POS Checksum Error")]
    IMUPOSChecksumError = 1 << 0,
    IMUStatusBitSetByIMU = 1 << 1,
    SuccessiveIMUFailures = 1 << 2,
    IINConfigurationMismatchFailure = 1 << 3,
    Reserved4 = 1 << 4,
    PrimaryGPSNotInNavigationMode = 1 << 5,
    PrimaryGPSNotAvailableForAlignment = 1 << 6,
    PrimaryDataGap = 1 << 7,
    [Description("Primary GPS PPS Time Gap")]
    PrimaryGPSPPSTimeGap = 1 << 8,
    PrimaryGPSTimeRecoveryDataNotReceived = 1 << 9,
    PrimaryGPSObservableDataGap = 1 << 10,
    PrimaryEphemerisDataGap = 1 << 11,
    Reserved12 = 1 << 12,
    PrimaryGPSMissingEphemeris = 1 << 13,
    Reserved14 = 1 << 14,
    Reserved15 = 1 << 15,
    Reserved16 = 1 << 16,
    Reserved17 = 1 << 17,
    Reserved18 = 1 << 18,
    Reserved19 = 1 << 19,
    SecondaryGPSDataGap = 1 << 20,
    SecondaryGPSObservableDataGap = 1 << 21,
    Reserved22 = 1 << 22,
    Reserved23 = 1 << 23,
    Reserved24 = 1 << 24,
    AuxiliaryGPSDataGap = 1 << 25,
    GAMSAmbiguityResolutionFailed = 1 << 26,
    Reserved27 = 1 << 27,
    Reserved28 = 1 << 28,
    /// <summary>
    /// From bit 29 up the literals are unsigned, which bit 31 requires because 1 &lt;&lt; 31 as an
    /// int is negative and cannot be a uint constant.
    /// </summary>
    Reserved29 = 1u << 29,
    [Description("IIN WL Ambiguity Error")]
    IINWLAmbiguityError = 1u << 30,
    [Description("IIN NL Ambiguity Error")]
    IINNLAmbiguityError = 1u << 31,
}
