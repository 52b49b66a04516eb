/*
 * Selects whether predicted or observed tide stations are searched.
 */
namespace ElleVo.Surface.Tides.Models
{
    public enum TideStationSearch
    {
        Predicted,
        Observed

    }
}
