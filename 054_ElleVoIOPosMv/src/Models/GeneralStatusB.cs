/*
 * Splits a 32-bit general status word into flags for user RMS performance, GAMS calibration, and
 * primary and auxiliary GPS modes. Each mode has its own bit rather than a shared enumerated
 * field, so finding the current mode means testing each bit; 0x00080000 alone reads as
 * PrimaryGPSInDifferentialMode.
 */
using System;

namespace ElleVo.IO.PosMv.Models;

/// <summary>
/// Describes General Status of B ( 32 bits)
/// </summary>
[Flags]
public enum GeneralStatusB : uint
{
    None = 0,
    UserAttitudeRMSPerformance = 1 << 0,
    UserHeadingRMSPerformance = 1 << 1,
    UserPositionRMSPerformance = 1 << 2,
    UserVelocityRMSPerformance = 1 << 3,
    GAMSCalibrationInProgress = 1 << 4,
    GAMSCalibrationComplete = 1 << 5,
    GAMSCalibrationFailed = 1 << 6,
    GAMSCalibrationRequested = 1 << 7,
    GAMSInstallationParametersValid = 1 << 8,
    GAMSSolutionInUse = 1 << 9,
    GAMSSolutionOK = 1 << 10,
    GAMSCalibrationSuspended = 1 << 11,
    GAMSCalibrationForced = 1 << 12,
    PrimaryGPSNavigationSolutionInUse = 1 << 13,
    PrimaryGPSInitializationFailed = 1 << 14,
    PrimaryGPSResetCommandSent = 1 << 15,
    PrimaryGPSConfigurationFileSent = 1 << 16,
    PrimaryGPSNotConfigured = 1 << 17,
    PrimaryGPSInCAMode = 1 << 18,
    PrimaryGPSInDifferentialMode = 1 << 19,
    PrimaryGPSInFloatRTKMode = 1 << 20,
    PrimaryGPSInWideLaneRTKMode = 1 << 21,
    PrimaryGPSInNarrowLaneRTKMode = 1 << 22,
    PrimaryGPSObservablesInUse = 1 << 23,
    SecondaryGPSObservablesInUse = 1 << 24,
    AuxiliaryGPSNavigationSolutionInUse = 1 << 25,
    AuxiliaryGPSInPCodeMode = 1 << 26,
    AuxiliaryGPSInDifferentialMode = 1 << 27,
    AuxiliaryGPSInFloatRTKMode = 1 << 28,
    AuxiliaryGPSInWideLaneRTKMode = 1 << 29,
    AuxiliaryGPSInNarrowLaneRTKMode = 1u << 30,
    /// <summary>
    /// This primary GPS mode sits at bit 31, apart from the other primary mode bits at 18 to 22.
    /// Like bit 30, it needs an unsigned literal.
    /// </summary>
    PrimaryGPSInPCodeMode = 1u << 31,
}
