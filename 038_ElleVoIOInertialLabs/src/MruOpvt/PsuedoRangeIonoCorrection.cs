/*
 * Lists sources of ionospheric correction for pseudoranges, each with a Description. Values run
 * from 0 (Unknown) to 5 (NovAtel) in declaration order.
 */
using System.ComponentModel;

namespace ElleVo.IO.InertialLabs.MruOpvt
{
    internal enum PsuedoRangeIonoCorrection
    {
        /// <summary>
        /// Because Unknown is 0, it is also the default value of an unset field.
        /// </summary>
        [Description("Unknown or default Klobuchar model")]
        Unknown,

        [Description("Klobuchar Broadcast")]
        Klobuchar,

        [Description("SBAS Broadcast")]
        SBAS,

        [Description("Multi-frequency Computed")]
        MultiFrequencyComp,

        [Description("DGPS (pseudorange differential correction)")]
        DGPS,

        [Description("NovAtel Blended Iono Value")]
        NovAtel
    }
}
