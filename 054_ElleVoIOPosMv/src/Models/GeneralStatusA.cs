/*
 * Decodes a 32-bit general status word into independent flags for alignment, navigation solution,
 * lever arms, logging port, NVM and CPU load. Several bits can be set at once, so 0x00000090 reads
 * as InertialNavigatorInitialised | FullNavigationSolution.
 */
using System;

namespace ElleVo.IO.PosMv.Models;

/// <summary>
/// Describes General Status of A
/// </summary>
[Flags]
public enum GeneralStatusA : uint
{
    None = 0,
    CoarseLevellingActive = 1 << 0,
    CoarseLevellingFailed = 1 << 1,
    QuadrantResolved = 1 << 2,
    FineAlignActive = 1 << 3,
    InertialNavigatorInitialised = 1 << 4,
    InertialNavigatorAlignmentActive = 1 << 5,
    DegradedNavigationSolution = 1 << 6,
    FullNavigationSolution = 1 << 7,
    InitialPositionValid = 1 << 8,
    ReferenceToPrimaryGPSLeverArmsEquals0 = 1 << 9,
    ReferenceToSensor1LeverArmsEquals0 = 1 << 10,
    ReferenceToSensor2LeverArmsEquals0 = 1 << 11,
    LoggingPortFileWriteError = 1 << 12,
    LoggingPortFileOpen = 1 << 13,
    LoggingPortLoggingEnabled = 1 << 14,
    LoggingPortDeviceFull = 1 << 15,
    RAMConfigurationDiffersFromNVM = 1 << 16,
    NVMWriteSuccessful = 1 << 17,
    NVMWriteFail = 1 << 18,
    NVMReadFail = 1 << 19,
    CPULoadingExceeds55PercentThreshold = 1 << 20,
    CPULoadingExceeds85PercentThreshold = 1 << 21,
    Reserved22 = 1 << 22,
    Reserved23 = 1 << 23,
    Reserved24 = 1 << 24,
    Reserved25 = 1 << 25,
    Reserved26 = 1 << 26,
    Reserved27 = 1 << 27,
    Reserved28 = 1 << 28,
    Reserved29 = 1 << 29,
    /// <summary>
    /// Bits 30 and 31 use unsigned literals because 1 &lt;&lt; 31 is a negative int and cannot be a
    /// uint constant.
    /// </summary>
    Reserved30 = 1u << 30,
    Reserved31 = 1u << 31,
}
