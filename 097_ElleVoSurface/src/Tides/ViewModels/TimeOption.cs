/*
 * Chooses between a time range and a single time.
 */
namespace ElleVo.Surface.Tides.ViewModels
{
    public enum TimeOption
    {
        Range,
        SingleTime
    }
}
