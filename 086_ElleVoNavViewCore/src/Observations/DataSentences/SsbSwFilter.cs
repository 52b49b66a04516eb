/*
 * Measured, filtered or predicted, valued 0 to 2 rather than the letters noted.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public enum SsbSwFilter
    {
        Measured,           // = 'M'
        Filtered,           // = 'F'
        Predicted,          // = 'P'
    }
}
