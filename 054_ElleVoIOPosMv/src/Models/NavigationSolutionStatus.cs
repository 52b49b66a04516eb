/*
 * The enum is int-backed so that Unknown can be -1. No member has the value 14, so casting 14
 * gives an unnamed value whose ToString is "14".
 */
using System.ComponentModel;

namespace ElleVo.IO.PosMv.Models;

/// <summary>
/// Describes Navigation Solution Status
/// </summary>
public enum NavigationSolutionStatus
{
    Unknown = -1,
    NoData = 0,
    HorizontalCAMode = 1,
    ThreeDCAMode = 2,
    HorizontalDGPS = 3,
    /// <summary>
    /// The Description gives DGPS3D the label "3D DGPS" for reflection-based display.
    /// </summary>
    [Description("3D DGPS")]
    DGPS3D = 4,
    FloatRTK = 5,
    IntegerWideLaneRTK = 6,
    IntegerNarrowLaneRTK = 7,
    PCode = 8,
    HPMarineStar = 9,
    HPXPMarineStar = 10,
    HPG2MarineStar = 11,
    XPMarineStar = 12,
    VBS = 13,
    G2MarineStar = 15,
    TrimbleRTX = 16,
    G4MarineStar = 17,

    G2PlusMarineStar = 18,
    G4PlusMarineStar = 19,
}
