/*
 * Holds the minimum and maximum map scale that bound a display.
 */
namespace ElleVo.Maps
{
    public interface IMapScaleDisplay
    {
        double MinimumScale { set; get; }
        double MaximumScale { set; get; }
    }
}
