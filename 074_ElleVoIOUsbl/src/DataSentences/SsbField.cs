/*
 * Names the zero-based field positions of a comma-split PSIMSSB sentence. Positions 0 to 15 match
 * the literal indices PsimSsbDataSentence reads, and MaxLength, one past GpsTag2 at 17, gives 18
 * fields.
 */
namespace ElleVo.IO.Usbl.DataSentences
{
    /// <summary>
    /// Field positions of a PSIMSSB message, for example
    /// $PSIMSSB,060100.013,01,A,0,C,N,D,000057.335,000003.829,,0.188,-,-2,*05
    /// </summary>
    internal enum SsbField
    {
        Id = 0,
        Time = 1,
        TpCode = 2,
        Status = 3,
        ErrorCode = 4,
        CoordSystem = 5,
        Orientation = 6,
        SWFilter = 7,
        XCoord = 8,
        YCoord = 9,
        Depth = 10,
        ExpectedAccuracy = 11,
        AddInfo = 12,
        FirstAddInfo = 13,
        SecondAddInfo = 14,
        ThirdAddInfo = 15,
        GpsTag = 16,
        GpsTag2 = 17,
        MaxLength = 18
    }
}
