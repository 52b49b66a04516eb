/*
 * Holds an earth-centred X, Y, Z position as three Length axes, together with the CrsCode that
 * Coordinate provides. ToXElement writes a CrsCode attribute and X, Y and Z child elements, and
 * the XElement constructor reads that same layout back. Equality compares the axes with a
 * tolerance and the CrsCode exactly.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.Common.Coordinates
{
    /// <summary>
    /// Earth-centred, earth-fixed X, Y, Z of a geocentric reference system.
    /// </summary>
    public class Geocentric : Coordinate, IEquatable<Geocentric>
    {
        /// <summary>
        /// All three axes are Length.Invalid, so IsValid is false for this sentinel.
        /// </summary>
        public static readonly Geocentric Invalid = new Geocentric(Length.Invalid, Length.Invalid, Length.Invalid);

        /// <summary>
        /// Starts at the origin with all axes zero, which counts as valid.
        /// </summary>
        public Geocentric()
        {
            X = Length.Zero;
            Y = Length.Zero;
            Z = Length.Zero;
        }

        public Geocentric(Length x, Length y, Length z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Copies CrsCode as well, which the (x, y, z) constructor does not set.
        /// </summary>
        public Geocentric(Geocentric value)
        {
            X = value.X;
            Y = value.Y;
            Z = value.Z;
            CrsCode = value.CrsCode;
        }

        /// <summary>
        /// A missing axis gives Length.Invalid; a missing CrsCode gives 0.
        /// </summary>
        public Geocentric(XElement element)
        {
            X = (Length?)element.Element("X") ?? Length.Invalid;
            Y = (Length?)element.Element("Y") ?? Length.Invalid;
            Z = (Length?)element.Element("Z") ?? Length.Invalid;
            CrsCode = (int?)element.Attribute("CrsCode") ?? 0;
        }

        public Length X { get; set; }

        public Length Y { get; set; }

        public Length Z { get; set; }

        /// <summary>
        /// One Invalid axis, such as one from a missing XML element, makes the whole position
        /// invalid.
        /// </summary>
        public bool IsValid => X.IsValid && Y.IsValid && Z.IsValid;

        public override double GetXValue() => X.Value;

        public override double GetYValue() => Y.Value;

        public override double GetZValue() => Z.Value;

        public override XElement ToXElement(XName name)
        {
            return new XElement(name,
                                new XAttribute("CrsCode", CrsCode),
                                X.ToXElement("X"),
                                Y.ToXElement("Y"),
                                Z.ToXElement("Z"));
        }

        public override string ToString()
        {
            return $"X:{X}, Y:{Y}, Z:{Z}";
        }

        public bool Equals(Geocentric other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Axes agree to the millimetre, and the reference system must match exactly.
            return X.Equals(other.X, 3) && Y.Equals(other.Y, 3) && Z.Equals(other.Z, 3) && CrsCode == other.CrsCode;
        }

        public override bool Equals(object obj)
        {
            // A null or a non-Geocentric obj becomes null through the as cast, so it compares
            // unequal.
            return Equals(obj as Geocentric);
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode() ^ CrsCode.GetHashCode();
        }
    }
}
