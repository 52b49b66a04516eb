/*
 * Carries where text sits along a line: its origin, rotation and anchor.
 */
using System.Windows;

namespace ElleVo.Maps
{
    internal class LineTextPosition
    {
        public Point Origin { get; set; }
        public double Rotation { get; set; }
        public PositionOrigin Alignment { get; set; }
    }
}
