using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ElleVo.Gis.Core
{
    /// <summary>
    /// Labels start visible.
    /// </summary>
    internal abstract class BaseLabel
    {
        protected BaseLabel(double rotation)
        {
            Rotation = rotation;
            Show = true;
        }

        // Flag indicating whether the label should be shown
        public bool Show { get; set; }

        // Rotation angle (Theta)
        public double Rotation { get; set; }
    }

    /// <summary>
    /// Location is a point for point labels and a path for line and polygon labels.
    /// </summary>
    internal abstract class BaseLabel<T> : BaseLabel
    {
        protected BaseLabel(double rotation, T location)
            : base(rotation)
        {
            Location = location;
        }

        // Projected Draw Location
        public T Location { get; set; }
    }

    /// <summary>
    /// Standard Point Label
    /// </summary>
    internal class Label : BaseLabel<Point>
    {
        public Label(FormattedText text, double rotation, Point location)
            : base(rotation, location)
        {
            Text = text;
        }

        // Formatted text to be displayed
        public FormattedText Text { get; set; }
    }

    /// <summary>
    /// Poly(Line/gon) Label
    /// </summary>
    internal class PathLabel : BaseLabel<PathGeometry>
    {
        /// <summary>
        /// Each character is its own FormattedText so it can be placed along the path separately.
        /// </summary>
        public PathLabel(IList<FormattedText> formattedChars, double rotation, PathGeometry path)
            : base(rotation, path)
        {
            FormattedChars = formattedChars;
        }

        // Collection of formatted characters making up the label
        public IList<FormattedText> FormattedChars { get; set; }
    }
}
