using System;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.Common.Coordinates
{
    /// <summary>
    /// A local X, Y, Z offset, such as a lever arm on a vessel. The values are mutable, and
    /// FromXElement reads into an existing instance, so holders that must not share changes keep
    /// their own copy.
    /// </summary>
    public class Engineering3D : Coordinate, IEquatable<Engineering3D>
    {
        /// <summary>
        /// A new instance on every read, so changing the returned offset never changes the next one.
        /// </summary>
        public static Engineering3D Zero => new Engineering3D(Length.Zero, Length.Zero, Length.Zero);

        public static Engineering3D Invalid => new Engineering3D(Length.Invalid, Length.Invalid, Length.Invalid);

        public Engineering3D()
        {
            X = Length.Zero;
            Y = Length.Zero;
            Z = Length.Zero;
        }

        public Engineering3D(Length x, Length y, Length z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Values are taken in metres.
        /// </summary>
        public Engineering3D(double x, double y, double z)
        {
            X = Length.FromMetres(x);
            Y = Length.FromMetres(y);
            Z = Length.FromMetres(z);
        }

        public Engineering3D(Engineering3D value)
        {
            X = value.X;
            Y = value.Y;
            Z = value.Z;
            CrsCode = value.CrsCode;
        }

        /// <summary>
        /// A missing X, Y or Z element gives Length.Invalid for that axis.
        /// </summary>
        public Engineering3D(XElement element)
        {
            X = (Length?)element?.Element("X") ?? Length.Invalid;
            Y = (Length?)element?.Element("Y") ?? Length.Invalid;
            Z = (Length?)element?.Element("Z") ?? Length.Invalid;
        }

        /// <summary>
        /// Null for a null element, so a missing element can fall back with ??.
        /// </summary>
        public static explicit operator Engineering3D(XElement element)
        {
            return element == null ? null : new Engineering3D(element);
        }

        /// <summary>
        /// A null element, a missing axis or any read failure falls back to the default's values.
        /// </summary>
        public Engineering3D(XElement element, Engineering3D defaultValue)
        {
            var fallback = defaultValue ?? Zero;
            try
            {
                X = (Length?)element?.Element("X") ?? fallback.X;
                Y = (Length?)element?.Element("Y") ?? fallback.Y;
                Z = (Length?)element?.Element("Z") ?? fallback.Z;
            }
            catch
            {
                X = fallback.X;
                Y = fallback.Y;
                Z = fallback.Z;
            }
        }

        public Length X { get; set; }

        public Length Y { get; set; }

        public Length Z { get; set; }

        /// <summary>The straight-line length of the vector, sqrt(X² + Y² + Z²).</summary>
        public Length SlopeLength => Length.FromMetres(Math.Sqrt(X.Metres * X.Metres + Y.Metres * Y.Metres + Z.Metres * Z.Metres));

        /// <summary>
        /// The bearing of the horizontal part (X, Y) of this offset, as Angle.Bearing gives it.
        /// </summary>
        public Angle HorizontalAngle => Angle.Bearing(X, Y);

        /// <summary>
        /// Valid only when no axis is invalid.
        /// </summary>
        public bool IsValid => X.IsValid && Y.IsValid && Z.IsValid;

        public bool IsInvalid => !IsValid;

        /// <summary>
        /// True when every axis is zero, i.e. no offset at all.
        /// </summary>
        public bool IsEmpty => X.IsEmpty && Y.IsEmpty && Z.IsEmpty;

        /// <summary>
        /// Reads the values into this instance; an axis missing from the element keeps its value,
        /// and a null element changes nothing.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            X = (Length?)element.Element("X") ?? X;
            Y = (Length?)element.Element("Y") ?? Y;
            Z = (Length?)element.Element("Z") ?? Z;
        }

        public override XElement ToXElement(XName name)
        {
            return new XElement(name,
                                X.ToXElement("X"),
                                Y.ToXElement("Y"),
                                Z.ToXElement("Z"));
        }

        public override double GetXValue() => X.Value;

        public override double GetYValue() => Y.Value;

        public override double GetZValue() => Z.Value;

        public string ToFormattedString(string separator = ", ")
        {
            return $"X {X.ToDistanceString()}{separator}Y {Y.ToDistanceString()}{separator}Z {Z.ToDistanceString()}";
        }

        public override string ToString()
        {
            return $"X:{X}, Y:{Y}, Z:{Z}";
        }

        public bool Equals(Engineering3D other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Engineering3D);
        }

        public override int GetHashCode()
        {
            return (X.GetHashCode() * 397 ^ Y.GetHashCode()) * 397 ^ Z.GetHashCode();
        }

        public static bool operator ==(Engineering3D left, Engineering3D right)
        {
            // Two nulls are equal, and a single null is never equal.
            if (ReferenceEquals(left, right)) return true;
            if (left is null || right is null) return false;
            return left.Equals(right);
        }

        public static bool operator !=(Engineering3D left, Engineering3D right)
        {
            return !(left == right);
        }

        /// <summary>
        /// The offset from other to this point, as the - operator gives.
        /// </summary>
        public Engineering3D Subtract(Engineering3D other)
        {
            return this - other;
        }

        public static Engineering3D operator +(Engineering3D left, Engineering3D right)
        {
            return new Engineering3D(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        }

        public static Engineering3D operator -(Engineering3D left, Engineering3D right)
        {
            return new Engineering3D(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
        }

        public static Engineering3D operator -(Engineering3D value)
        {
            return new Engineering3D(value.X.Inverse(), value.Y.Inverse(), value.Z.Inverse());
        }

        public static Engineering3D operator *(Engineering3D left, double right)
        {
            return new Engineering3D(left.X * right, left.Y * right, left.Z * right);
        }

        public static Engineering3D operator /(Engineering3D left, double right)
        {
            return new Engineering3D(left.X / right, left.Y / right, left.Z / right);
        }
    }
}
