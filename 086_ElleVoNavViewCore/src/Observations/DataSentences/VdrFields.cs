/*
 * Slots 0 to 6 for header, direction, speed and their unit markers.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public enum VdrFields
    {
        Header,
        Direction,
        T,
        MagneticEmpty,
        M,
        Speed,
        N
    }
}
