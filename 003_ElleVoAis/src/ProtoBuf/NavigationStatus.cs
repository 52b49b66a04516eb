/*
 * A protobuf enum of AIS navigational status with values from 0 to 15. The OriginalName attributes
 * keep the schema names exactly as written, mixing upper and lower case. Values 9 to 13 are
 * reserved entries, 14 marks an active AIS-SART and 15 means not defined. Renumbering a member
 * changes what is read from and written to the wire.
 */
using Google.Protobuf.Reflection;

namespace ElleVo.Ais.ProtoBuf
{
    /// <summary>Holder for enum NavigationStatus.</summary>
    public enum NavigationStatus
    {
        [OriginalName("UNDERWAY_USING_ENGINE")] UnderwayUsingEngine = 0,
        [OriginalName("AT_ANCHOR")] AtAnchor = 1,
        [OriginalName("NOT_UNDER_COMMAND")] NotUnderCommand = 2,
        [OriginalName("RESTRICTED")] Restricted = 3,
        [OriginalName("CONSTRAINED_BY_DRAUGHT")] ConstrainedByDraught = 4,
        [OriginalName("MOORED")] Moored = 5,
        [OriginalName("AGROUND")] Aground = 6,
        [OriginalName("ENGAGED_IN_FISHING")] EngagedInFishing = 7,
        [OriginalName("UNDERWAY_SAILING")] UnderwaySailing = 8,
        [OriginalName("RESERVED_HSC")] ReservedHsc = 9,
        [OriginalName("RESERVED_WIG")] ReservedWig = 10,
        [OriginalName("RESERVED11")] Reserved11 = 11,
        [OriginalName("RESERVED12")] Reserved12 = 12,
        [OriginalName("RESERVED13")] Reserved13 = 13,
        [OriginalName("ais_sart_active")] AisSartActive = 14,
        [OriginalName("not_defined")] NotDefined = 15,
    }

}
