/*
 * Plain data holder that pairs a text label and a brush with a point.
 */
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Common.Charts.ViewModels
{
    public class DisplayPosition
    {
        public string Label { get; set; }
        public Point Position { get; set; }
        public Brush Brush { get; set; }
    }
}
