/*
 * Chooses whether values may be both positive and negative (0) or positive only (1).
 */
namespace ElleVo.Common.Fixes
{
    public enum Normalization
    {
        PositiveAndNegative = 0,
        Positive = 1
    }
}
