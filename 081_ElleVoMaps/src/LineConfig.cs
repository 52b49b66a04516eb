using System;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common.Extensions;

namespace ElleVo.Maps
{
    /// <summary>
    /// Line drawing settings: colour, thickness and dash pattern. They can be copied, compared and
    /// round-tripped through XML.
    /// </summary>
    public class LineConfig : IEquatable<LineConfig>
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="LineConfig" /> class.
        /// </summary>
        public LineConfig() : this(Colors.Red)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="LineConfig" /> class.
        /// </summary>
        /// <param name="color">The color.</param>
        public LineConfig(Color color)
        {
            Color = color;
            Thickness = 1;
            // A copy is taken, so editing this array never changes the shared Solid style. Solid
            // has no dashes, so the array starts empty.
            DashArray = DashStyles.Solid.Dashes.ToArray();
        }


        public LineConfig AssignFrom(LineConfig other)
        {
            Color = other.Color;
            Thickness = other.Thickness;
            // The array is copied so that the two configs never share one DashArray.
            DashArray = other.DashArray.ToArray();

            return this;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="LineConfig" /> class.
        /// </summary>
        /// <param name="element">The element.</param>
        public LineConfig(XElement element) : this()
        {
            // This chains to the default constructor, so anything the element lacks stays red, 1
            // thick and solid.
            FromXElement(element);
        }

        /// <summary>
        ///     Creates <see cref="T:System.Xml.Linq.XElement" /> from this instance.
        /// </summary>
        /// <returns>Created element for line configuration</returns>
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name, new XElement("Color", Color.ToColorString()),
                new XElement("Thickness", Thickness));

            // With a null DashArray no element is written, and loading later keeps whatever dashes
            // the target already has.
            if (DashArray != null)
            {
                var dashCollection = new DoubleCollection(DashArray);
                // This is written in DoubleCollection text form so that DoubleCollection.Parse in
                // FromXElement can read it back.
                element.Add(new XElement("DashArray", dashCollection.ToString()));
            }

            return element;
        }


        /// <summary>
        ///     Initializes from XElement if possible
        /// </summary>
        /// <param name="element">
        ///     The XElement that should be used read line configuration.
        ///     If null, the configuration is unchanged.
        /// </param>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            Color = ColorExtensions.FromColorString(element.Element("Color"), Color);
            // A missing Thickness element keeps the current value.
            Thickness = (double?) element.Element("Thickness") ?? Thickness;

            var dashArray = element.Element("DashArray");
            // If the dash text fails to parse, the error is swallowed and the previous DashArray
            // stays.
            if (dashArray != null)
                try
                {
                    var dashCollection = DoubleCollection.Parse(dashArray.Value);
                    DashArray = dashCollection.MatchToSystemDash().ToArray();
                }
                catch
                {
                }
        }

        public static Color DefaultColor = Colors.Red;
        public Color Color { get; set; }
        public double Thickness { get; set; }
        public double[] DashArray { get; set; }

        /// <summary>
        ///     Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <returns>
        ///     true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.
        /// </returns>
        /// <param name="other">A line configuration object to compare with this object.</param>
        public bool Equals(LineConfig other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return DashArray.SequenceEqual(other.DashArray)
                   && Color.Equals(other.Color)
                   && Thickness.Equals(other.Thickness);
        }

        /// <summary>
        ///     Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>
        ///     true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">An object to compare with this object.</param>
        /// <filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // Types must match exactly, so a subclass instance never equals a plain LineConfig.
            if (obj.GetType() != GetType())
                return false;

            return Equals((LineConfig) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each dash value is folded in, so equal sequences hash alike, matching the
                // SequenceEqual in Equals.
                var hashCode = DashArray != null ? DashArray.Aggregate(0, (h, d) => (h * 397) ^ d.GetHashCode()) : 0;
                hashCode = (hashCode * 397) ^ Color.GetHashCode();
                return (hashCode * 397) ^ Thickness.GetHashCode();
            }
        }
    }
}
