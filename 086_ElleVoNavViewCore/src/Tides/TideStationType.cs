/*
 * Tide station data kinds, Predicted (0) or Observed (1).
 */
namespace ElleVo.NavViewCore.Tides
{
    public enum TideStationType
    {
        Predicted,
        Observed
    }
}
