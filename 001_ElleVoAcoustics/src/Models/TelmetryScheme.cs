/*
 * Lists telemetry schemes with implicit ordinals 0 to 8, so their order sets each value.
 */
namespace ElleVo.Acoustics.Models
{
    public enum TelmetryScheme 
    {
        bps100,
        bps200,
        bps400,
        bps900,
        HDR_3000bps,
        HDR_6000bps,
        Reserved1,
        Reserved2,
        RPSKv1_600bps
    }
}
