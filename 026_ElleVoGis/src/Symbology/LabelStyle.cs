/*
 * Label appearance for a layer: a text style, a text placement, and a visible scale range with an
 * on/off switch. New styles start enabled, with a 0 to 50 range and a given or random color. The
 * copy constructor builds new nested objects. Reading XML keeps current values for missing
 * elements.
 */
using System;
using System.Windows.Media;
using System.Xml.Linq;

namespace ElleVo.Gis.Symbology
{
    internal class LabelStyle : IStyle, IEquatable<LabelStyle>, IVisibleScale, IEquatable<IVisibleScale>
    {
        public LabelStyle(Color color)
        {
            TextStyle = new TextStyle(color);
            TextPlacement = new TextPlacement();
            MinVisible = 0;
            MaxVisible = 50;
            Enabled = true;
        }

        /// <summary>
        /// Each label style built this way gets its own random color.
        /// </summary>
        public LabelStyle()
            : this(DisplayHelpers.GetRandomColor())
        {
        }

        public LabelStyle(LabelStyle other)
        {
            // New nested objects, so editing the copy leaves the source unchanged.
            TextStyle = new TextStyle(other.TextStyle);
            TextPlacement = new TextPlacement(other.TextPlacement);
            MinVisible = other.MinVisible;
            MaxVisible = other.MaxVisible;
            Enabled = other.Enabled;
        }

        public XElement ToXElement(XName name)
        {
            var element = new XElement(
                name,
                TextStyle.ToXElement("TextStyle"),
                TextPlacement.ToXElement("TextPlacement"),
                new XElement("MinVisible", MinVisible),
                new XElement("MaxVisible", MaxVisible),
                new XElement("Enabled", Enabled));

            return element;
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // Element returns null for a missing child, and that null is passed on to the nested
            // reader.
            TextStyle.FromXElement(element.Element("TextStyle"));
            TextPlacement.FromXElement(element.Element("TextPlacement"));
            // A nullable cast gives null for a missing element, so ?? keeps the current value. A
            // present but malformed value throws a format error.
            MinVisible = (double?)element.Element("MinVisible") ?? MinVisible;
            MaxVisible = (double?)element.Element("MaxVisible") ?? MaxVisible;
            Enabled = (bool?)element.Element("Enabled") ?? Enabled;
        }

        public TextStyle TextStyle { get; set; }

        public TextPlacement TextPlacement { get; set; }

        public double MinVisible { get; set; }

        public double MaxVisible { get; set; }

        public bool Enabled { get; set; }

        public bool Equals(LabelStyle other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return
                TextStyle.Equals(other.TextStyle) &&
                TextPlacement.Equals(other.TextPlacement) &&
                Equals((IVisibleScale)other);
        }

        /// <summary>
        /// Compares only the scale range and Enabled, so this style can equal any IVisibleScale
        /// with the same values.
        /// </summary>
        public bool Equals(IVisibleScale other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return
                MinVisible == other.MinVisible &&
                MaxVisible == other.MaxVisible &&
                Enabled == other.Enabled;
        }
    }
}
