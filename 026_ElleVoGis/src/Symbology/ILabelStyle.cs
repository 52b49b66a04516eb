/*
 * Defines the style contract that builds WPF formatted text for a label string on a given map.
 */
using ElleVo.Maps;
using System.Windows.Media;

namespace ElleVo.Gis.Symbology
{
    interface ILabelStyle : IStyle
    {
        FormattedText CreateFormattedText(string text, Map map);
    }
}
