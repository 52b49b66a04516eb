/*
 * Pairs a color map with the WPF bitmap palette for that map.
 */
using ElleVo.Common.SciColor;
using System.Windows.Media.Imaging;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Models
{
    internal interface IColorMapItem
    {
        ColorMap ColorMap { get; }
        BitmapPalette BitmapPalette { get; }
    }
}
