/*
 * Holds the look of a map symbol (shape, outline and fill colours, size and line thickness) and
 * moves it between instances and XML. The constructors fill in defaults. AssignFrom copies every
 * field in place, so existing references see the update. ToXElement and FromXElement write and
 * read one child element per field under a name the caller chooses. Equality compares all five
 * fields, and the static lists offer the choices for size and thickness.
 */
using System.Collections.Generic;   // IEnumerable<>
using System;                       // Lazy<>

using System.Windows.Media;                       // Color

using System.Xml.Linq;                            // XElement, XAttribute

using ElleVo.Common;                            // RandomColor
using ElleVo.Common.Extensions;                 // ColorExtensions

namespace ElleVo.Maps
{
    /// <summary>
    /// Contains the symbol configuration needed to display it.
    /// </summary>
    public class SymbolConfig : IEquatable<SymbolConfig>
    {
        public static Color DefaultColor = Colors.Red;

        /// <summary>
        /// Default initializes.
        /// </summary>
        public SymbolConfig() : this(Common.RandomColor.GetColor()) { }

        public SymbolConfig(Color color)
        {
            // Defaults are a triangle, a transparent fill, size 10 and thickness 1; FromXElement
            // falls back to the same 10 and 1 when those elements are missing.
            this.Symbol = EntitySymbolType.Triangle;

            Color = color;
            this.Fill = Colors.Transparent;

            this.Size = 10;
            this.Thickness = 1;
        }

        /// <summary>
        /// Copys the data from another instance.
        /// </summary>
        /// <param name="other"></param>
        public SymbolConfig AssignFrom(SymbolConfig other)
        {
            // Copies all five fields, so afterwards this.Equals(other) is true. It returns this to
            // allow chaining, and a null other throws NullReferenceException.
            this.Symbol = other.Symbol;
            this.Color = other.Color;
            this.Fill = other.Fill;

            this.Size = other.Size;
            this.Thickness = other.Thickness;

            return this;
        }

        /// <summary>
        /// Serializes the symbol configuration.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public XElement ToXElement(XName name)
        {
            // Each field becomes a child element of the same name, with colours passed through
            // ToColorString; FromXElement looks up these exact names.
            XElement element = new XElement(name,
                new XElement("Symbol", this.Symbol),
                new XElement("Color", this.Color.ToColorString()),
                new XElement("Fill", this.Fill.ToColorString()),

                new XElement("Size", this.Size),
                new XElement("Thickness", this.Thickness)
            );
            return element;
        }

        /// <summary>
        /// Deserializes the symbol configuration.
        /// </summary>
        /// <param name="element"></param>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // Symbol and the two colours pass their current values into the helper calls.
            this.Symbol = element.GetElementValue("Symbol", this.Symbol);

            this.Color = element.Element("Color").FromColorString(this.Color);
            this.Fill = element.Element("Fill").FromColorString(this.Fill);
            // A missing Size or Thickness element casts to null, so these reset to 10 and 1
            // instead of keeping the current value; non-numeric text makes the cast throw
            // FormatException.
            this.Size = (double?) element.Element("Size") ?? 10;
            this.Thickness = (double?) element.Element("Thickness") ?? 1;
        }

        /// <summary>
        /// Unlike AvailableSizes, a new array of 1 to 10 is built on every read.
        /// </summary>
        public static IEnumerable<double> AvailableThicknesses =>
            new double[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };


        /// <summary>
        /// Built once, on the first read of AvailableSizes, and that same list of 1 to 100 is
        /// handed to every later caller.
        /// </summary>
        private static readonly Lazy<IEnumerable<double>> sizes =
            new Lazy<IEnumerable<double>>(() =>
            {
                var initial = new List<double>(100);
                for (double i = 1; i <= 100; ++i)
                    initial.Add(i);
                return initial;
            });

        public static IEnumerable<double> AvailableSizes => sizes.Value;

        public EntitySymbolType Symbol { get; set; }
        public Color Color { get; set; }
        public Color Fill { get; set; }
        public double Size { get; set; }
        public double Thickness { get; set; }






        #region Equality comparison

        public bool Equals(SymbolConfig other)
        {
            if (ReferenceEquals(null, other))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return
                this.Symbol == other.Symbol &&
                this.Color.Equals(other.Color) &&
                this.Fill.Equals(other.Fill) &&
                this.Size.Equals(other.Size) &&
                this.Thickness.Equals(other.Thickness);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // The exact type must match, so an instance of a derived type never equals a plain
            // SymbolConfig through this overload.
            if (obj.GetType() != this.GetType())
                return false;

            return Equals((SymbolConfig)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply by 397 wrap on overflow instead of throwing. Symbol
            // seeds the hash and each later field is mixed in, so equal configs always give equal
            // hashes.
            unchecked
            {
                int hashCode = (int)this.Symbol;
                hashCode = (hashCode * 397) ^ this.Color.GetHashCode();
                hashCode = (hashCode * 397) ^ this.Fill.GetHashCode();
                hashCode = (hashCode * 397) ^ this.Size.GetHashCode();
                return (hashCode * 397) ^ this.Thickness.GetHashCode();
            }
        }

        public static bool operator ==(SymbolConfig left, SymbolConfig right)
        {
            // object.Equals treats two nulls as equal and one null as unequal; otherwise the
            // virtual Equals(object) above decides.
            return Equals(left, right);
        }

        public static bool operator !=(SymbolConfig left, SymbolConfig right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
