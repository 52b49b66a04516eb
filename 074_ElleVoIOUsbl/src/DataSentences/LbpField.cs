/*
 * Names the zero-based field positions of a comma-split LBP sentence. MaxLength, one past Rms at
 * 12, is the field count of 13.
 */
namespace ElleVo.IO.Usbl.DataSentences
{
    /// <summary>
    /// For example
    /// $LBPNT,090000.000,1,A,1,C,8.464,35.733,3956.668,3.132,2.546,68.2,9.238*31
    /// </summary>
    internal enum LbpField
    {
        Id = 0,
        Time = 1,
        TpArray = 2,
        Type = 3,
        Status = 4,
        CoordSystem = 5,
        XCoord = 6,
        YCoord = 7,
        Depth = 8,
        SemiMajor = 9,
        SemiMinor = 10,
        SemiMajorDir = 11,
        Rms = 12,
        MaxLength=13
    }
}
