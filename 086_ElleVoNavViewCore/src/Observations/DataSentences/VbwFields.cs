/*
 * Ordinal slots 0 to 11 naming the fields of a split VBW sentence: header, water and ground speeds
 * with validity, then stern traverse speeds and checksum.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public enum VbwFields
    {
        Header,
        LongitudinalWaterSpeedKnots,
        TransverseWaterSpeedKnots,
        WaterSpeedValidity,
        LongitudinalGroundSpeedKnots,
        TransverseGroundSpeedKnots,
        GroundSpeedValidity,
        SternTraverseWaterSpeed,
        SternTraverseWaterSpeedValidity,
        SternTraverseGroundSpeed,
        SternTraverseGroundSpeedValidity,
        CheckSumIfNmea3
    }
}
