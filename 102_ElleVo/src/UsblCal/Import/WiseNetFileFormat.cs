/*
 * Integer codes for import. Each enum member is pinned to an explicit number, so a raw numeric
 * value casts directly to the matching member.
 */
namespace ElleVo.UsblCal.Import
{
    public enum WfBeaconType
    {
        DirectionCosines = 0,
        StandardXYZ = 1
    }
    public enum WfLopType
    {
        SlantRange = 0,
        Hyperbola = 1,
        Northing = 2,
        Easting = 3,
        /// <summary>
        /// Codes 4 and 5 have no member, so casting either of them gives an unnamed WfLopType value
        /// rather than an error.
        /// </summary>
        BearingFromBaseStation = 6,
        Depth = 7
    }

    public enum WfTWTTMode
    {
        NotOnlyTWTT = 0,
        OnlyTWTT = 1
    }

    public enum WfTransponderType
    {
        FixedXponder = 0,
        RelayXponder = 1,
        ResponderXponder = 2,
        SimulXponder = 3,
        CyclicXponder = 4,
        SequentialXponder = 5,
        StaticTransceiver = 6,
        StaticSimultaneous = 7,
        DynamicArray = 8,
        SynchornyzedPinger = 9, 
        UsblFixedTransponder = 10,
        UsblTrackTransponder = 11,
        UsblFixedPinger = 12,
        UsblTrackPinger = 13,
        UsblFixedResponder = 14,
        UsblTrackResponder = 15, 
        TransponderUnknown = 16
    }
}
