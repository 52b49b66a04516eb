/*
 * Fix dimension kinds, numbered from 1 rather than 0.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public enum FixType
    {
        /// <summary>
        /// default(FixType) is 0, which names no member; TwoD is 2, ThreeD 3.
        /// </summary>
        None = 1,
        TwoD,
        ThreeD
    }
}
