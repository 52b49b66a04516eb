/*
 * Ordinal slots 0 to 3 for a DRU sentence, from prefix to checksum.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public enum DruFields
    {
        Prefix,
        DepthMetres,
        DataStatus,
        Checksum
    }
}
