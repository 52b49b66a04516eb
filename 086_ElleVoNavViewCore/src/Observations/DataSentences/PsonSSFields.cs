/*
 * Internal ordinal slots 0 to 3: ID, depth, speed and units.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    enum PsonSSFields
    {
        ID,
        Depth,
        Speed,
        Units
    }
}
