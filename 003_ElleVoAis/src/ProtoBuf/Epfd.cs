/*
 * A protobuf enum of position-fixing device types. The numbers are the wire values, and each
 * OriginalName attribute holds the schema name used for name-based mapping.
 */
using Google.Protobuf.Reflection;

namespace ElleVo.Ais.ProtoBuf
{
    /// <summary>Holder for enum EpfdType.</summary>
    public enum Epfd
    {
        [OriginalName("undefined")] Undefined = 0,
        [OriginalName("gps")] Gps = 1,
        [OriginalName("glonass")] Glonass = 2,
        [OriginalName("combined_gps_glonass")] CombinedGpsGlonass = 3,
        [OriginalName("loran_c")] LoranC = 4,
        [OriginalName("chayka")] Chayka = 5,
        [OriginalName("integrated_navigation_system")] IntegratedNavigationSystem = 6,
        [OriginalName("surveyed")] Surveyed = 7,
        [OriginalName("galileo")] Galileo = 8,
    }

}
