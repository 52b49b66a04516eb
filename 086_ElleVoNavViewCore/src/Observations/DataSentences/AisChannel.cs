/*
 * Two AIS radio channels, A and B, valued 0 and 1.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public enum AisChannel
    {
        A,
        B
    }
}
