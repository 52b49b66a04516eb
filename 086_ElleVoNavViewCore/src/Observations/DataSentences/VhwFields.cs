/*
 * Slots 0 to 8: header, two directions, two speeds and their unit markers.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public enum VhwFields
    {
        Header,
        Direction,
        T,
        Magnetic,
        M,
        Speed,
        N,
        SpeedKmH,
        K
    }
}
