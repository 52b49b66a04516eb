/*
 * Holds the drawing style of a map geometry (stroke and fill colors, line thickness, dash pattern,
 * text em size) and moves it to and from XML. Values reach the fields only through the property
 * setters, and two of them change what they store: the Stroke setter can also recolor Fill, and
 * the DashArray setter passes the array through MatchToSystemDash. Equality and hashing compare
 * all five values, so two configs with the same style match even when they are different objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;

namespace ElleVo.Maps
{
    public class GeometryGraphicsConfig : System.IEquatable<GeometryGraphicsConfig>
    {
        private Color _stroke;
        private double[] _dashArray;
        private double _emSize;

        public static bool AreRgbEqual(Color color1, Color color2)
        {
            return (color1.R == color2.R) && (color1.G == color2.G) && (color1.B == color2.B);
        }

        /// <summary>
        /// A stroke that is left null gets a random dark color, so each new config can look
        /// different. Stroke must be set before Fill: the backing fields start as default colors,
        /// which always match in RGB, so setting Stroke also changes Fill. Fill is then given its
        /// own value on the next line.
        /// </summary>
        public GeometryGraphicsConfig(Color? stroke = null, Color? fill = null)
        {
            Stroke = stroke ?? RandomColor.GetColor(ColorScheme.Random, Luminosity.Dark);
            Fill = fill ?? Colors.Transparent;
            Thickness = 1;
            DashArray = DashStyles.Solid.Dashes.ToArray();
            EmSize = 12;
        }

        /// <summary>
        /// Copies the dash array with ToArray so the two instances never share one mutable array.
        /// Fill comes after Stroke for the same reason as in the other constructor.
        /// </summary>
        public GeometryGraphicsConfig(GeometryGraphicsConfig other)
        {
            Stroke = other.Stroke;
            Fill = other.Fill;
            Thickness = other.Thickness;
            DashArray = other.DashArray.ToArray();
            EmSize = other.EmSize;
        }

        /// <summary>
        /// Returns this so calls can be chained. Fill is assigned after Stroke, so any Fill change
        /// made by the Stroke setter is replaced, and the result matches other.
        /// </summary>
        public GeometryGraphicsConfig AssignFrom(GeometryGraphicsConfig other)
        {
            Stroke = other.Stroke;
            Fill = other.Fill;
            Thickness = other.Thickness;
            DashArray = other.DashArray.ToArray();
            EmSize = other.EmSize;
            return this;
        }

        public virtual XElement ToXElement(XName name)
        {
            var element = new XElement(name, 
                new XElement("Fill", Fill.ToColorString()),
                new XElement("Stroke", Stroke.ToColorString()),
                new XElement("Thickness", Thickness),
                new XElement("EmSize", EmSize));

            // A null DashArray writes no DashArray element, and FromXElement then keeps whatever
            // dash array the target already has.
            if (DashArray != null)
                element.Add(new XElement("DashArray", new DoubleCollection(DashArray).ToString()));

            return element;
        }

        /// <summary>
        /// Each missing child element leaves its value unchanged, because the double? cast of a
        /// null element gives null and ?? falls back to the current value. A null element changes
        /// nothing at all.
        /// </summary>
        public virtual void FromXElement(XElement element)
        {
            if (element == null) return;

            Stroke = element.Element("Stroke").FromColorString(Stroke);
            Fill = element.Element("Fill").FromColorString(Fill);
            Thickness = (double?)element.Element("Thickness") ?? Thickness;
            EmSize = (double?)element.Element("EmSize") ?? EmSize;

            var dashElement = element.Element("DashArray");
            if (dashElement == null) return;

            // If the dash text cannot be parsed, the exception is swallowed and the earlier
            // DashArray stays in place.
            try
            {
                var dashArray = DoubleCollection.Parse(dashElement.Value);
                DashArray = dashArray.MatchToSystemDash().ToArray();
            }
            catch{/* parse fail, ignore */}
        }

        /// <summary>
        /// Get or set the duplicated stroke or fill's color that defines the
        /// marker. If <see cref="Fill"/> and <see cref="Stroke"/> share the same
        /// color, then assigning <see cref="Stroke"/> to a new color will
        /// also reassign <see cref="Fill"/> with that same color, but with its
        /// original alpha
        /// </summary>
        public Color Stroke
        {
            get { return _stroke; }
            // If the old stroke and the fill share RGB, the fill follows the new stroke but keeps
            // its own alpha. Example: stroke (255,10,20,30), fill (64,10,20,30), new stroke
            // (255,200,0,0), so fill becomes (64,200,0,0).
            set
            {
                // Returns early when the value is the same, so the fill is not touched.
                if (_stroke == value) return;
                var rgbEqual = AreRgbEqual(_stroke, Fill);
                _stroke = value;
                if (rgbEqual) Fill = Color.FromArgb(Fill.A, value.R, value.G, value.B);
            }
        }

        /// <summary>
        /// Get or set the path thickness
        /// </summary>
        public double Thickness { get; set; }

        /// <summary>
        /// Get or set the dash array of the path contour
        /// </summary>
        public double[] DashArray
        {
            get { return _dashArray; }
            set
            {
                _dashArray = value;

                if (_dashArray != null)
                    _dashArray = new DoubleCollection(_dashArray).MatchToSystemDash().ToArray();
            }
        }

        /// <summary>
        /// Get or set the fill color of the path
        /// </summary>
        public Color Fill { get; set; }

        /// <summary>
        /// Get or set the em size of the path
        /// </summary>
        public double EmSize
        {
            get { return _emSize; }
            // Every value goes through Clamp with bounds 0 and 50 before it is stored.
            set { _emSize = value.Clamp(0, 50); }
        }

        /// <summary>
        /// Builds a new array on each access.
        /// </summary>
        public static IEnumerable<double> AvailableThicknesses => new double[] { 1, 2, 3, 4, 5, 6, 7, 8 };
        public static IEnumerable<DoubleCollection> AvailableDashArrays => DoubleCollectionExtensions.SystemDashes;

        #region EqualityMembers

        public bool Equals(GeometryGraphicsConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return
                _stroke.Equals(other._stroke) &&
                _dashArray.SequenceEqual(other.DashArray) &&
                _emSize.Equals(other._emSize) &&
                Thickness.Equals(other.Thickness) &&
                Fill.Equals(other.Fill);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Uses an exact type check, so a subclass instance never equals a base instance even
            // with the same values.
            if (obj.GetType() != GetType()) return false;
            return Equals((GeometryGraphicsConfig) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = _stroke.GetHashCode();
                // Folds each dash value into the hash in order, and a null array adds 0. unchecked
                // lets the multiplications by 397 wrap around without an overflow exception.
                hashCode = (hashCode*397) ^ (_dashArray != null ? _dashArray.Aggregate(0, (h, d) => (h*397) ^ d.GetHashCode()) : 0);
                hashCode = (hashCode*397) ^ _emSize.GetHashCode();
                hashCode = (hashCode*397) ^ Thickness.GetHashCode();
                hashCode = (hashCode*397) ^ Fill.GetHashCode();
                return hashCode;
            }
        }

        #endregion
    }
}
