/*
 * Sets whether a size is measured in screen pixels or in map units.
 */
namespace ElleVo.Gis.Symbology
{
    enum DisplayUnit
    {
        Pixels,
        MapUnits
    }
}
