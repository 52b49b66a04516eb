/*
 * Defines the contract for a fill style that holds one solid fill color.
 */
using System.Windows.Media;

namespace ElleVo.Gis.Symbology
{
    interface IFillStyle
    {
        Color SolidFill { get; set; }
    }
}
