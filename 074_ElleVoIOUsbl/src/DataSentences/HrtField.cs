/*
 * Names the zero-based positions of the comma-separated fields in a PSIMHRT sentence, so a split
 * sentence can be indexed by meaning rather than by bare number. MaxLength, one past NECovar at
 * 24, is the field count of 25.
 */
namespace ElleVo.IO.Usbl.DataSentences
{
    /// <summary>
    /// Example PSIMHRT,094259.000,1,A,00,V,01,000,C1,1,2013-05-09,094259,0.009,65.952658,-17.591291,1104.676,-1.4026,1.4131,0.2175,-0.003,-0.010,0.000
    /// </summary>
    internal enum HrtField
    {
        Id = 0,
        HainObjectName = 1,
        Status = 2,
        SensorStatus = 3,
        Spare1 = 4,
        Spare2 = 5,
        Date = 6,
        Time = 7,
        ClockDiff = 8,
        Latitude = 9,
        Longitude = 10,
        Depth = 11,
        Roll = 12,
        Pitch = 13,
        Yaw = 14,
        FwdVel = 15,
        StbdVel = 16,
        DownVel = 17,
        NorthSigma = 18,
        EastSigma = 19,
        DepthSigma = 20,
        RollSigma = 21,
        PitchSigma = 22,
        YawSigma = 23,
        NECovar = 24,
        MaxLength=25
    }
}
