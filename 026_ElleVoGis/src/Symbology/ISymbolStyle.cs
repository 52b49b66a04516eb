/*
 * Defines the contract for point symbol styling: fill color, size and its display unit, and an
 * image with its own scale factor.
 */
using System.Windows.Media;

namespace ElleVo.Gis.Symbology
{
    interface ISymbolStyle
    {
        Color SymbolFill { get; set; }
        double SymbolSize { get; set; }
        DisplayUnit SymbolSizeUnit { get; set; }
        ImageSource SymbolImage { get; set; }
        double SymbolImageScale { get; set; }
    }
}
