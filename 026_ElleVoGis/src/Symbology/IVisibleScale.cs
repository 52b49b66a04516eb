/*
 * Defines the contract for a visibility scale range with minimum and maximum bounds, plus an
 * enabled flag.
 */
namespace ElleVo.Gis.Symbology
{
    interface IVisibleScale
    {
        double MinVisible { get; set; }
        double MaxVisible { get; set; }
        bool Enabled { get; set; }
    }
}
