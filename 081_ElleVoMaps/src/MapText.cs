/*
 * Plain data for one label: map position, text, rotation angle and anchor.
 */
using System.Windows;

namespace ElleVo.Maps
{
    public class MapText
    {
        public Point MapOrigin { get; set; }
        public string Text { get; set; }
        public double RotationAngle { get; set; }
        public PositionOrigin TextPosition { get; set; }
    }
}
