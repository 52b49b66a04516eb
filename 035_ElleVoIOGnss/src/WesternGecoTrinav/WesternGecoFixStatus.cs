/*
 * Values 0-3 are single-frequency fix qualities and 4-7 repeat the same four qualities for dual
 * frequency, e.g. 6 is 2 + 4, dual-frequency altitude hold.
 */
using System.ComponentModel.Composition;
using ElleVo.Geodetics;

namespace ElleVo.IO.Gnss.WesternGecoTrinav
{
    // From the Trinav Refererence Manual page 3-16
    internal enum WesternGecoFixStatus
    {
        SingleFrequencyNoOrBadFixes = 0,
        SingleFrequencyAltitudeAiding = 1,
        SingleFrequencyAltitudeHold = 2,
        SingleFrequencyThreeDFix = 3,
        DualFrequencyNoOrBadFixes = 4,
        DualFrequencyAltitudeAiding = 5,
        DualFrequencyAltitudeHold = 6,
        DualFrequencyThreeDFix = 7,
    };
}
