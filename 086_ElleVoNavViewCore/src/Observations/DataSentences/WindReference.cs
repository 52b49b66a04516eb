/*
 * Two wind references, Relative (0) and Theoretical (1).
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public enum WindReference
    {
        Relative,
        Theoretical,
    }
}
