/*
 * Plain data for a circle: x and y offsets, a radius, and a name that starts empty.
 */
using System.Windows;
using Xceed.Wpf.Toolkit;
using XYPlot;

namespace XYPlot
{
    public class RangeCircle
    {
        public double xOffset;
        public double yOffset;
        public double radius;

        public string name = string.Empty;
    }
}
