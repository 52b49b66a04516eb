/*
 * Holds three angles that start at zero or are taken from another rotation. ToXElement writes them
 * as child elements named X, Y and Z, and FromXElement reads those same names back. Equality and
 * the hash code are both built from all three angles, so equal rotations hash alike.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Sensors
{
    /// <summary>
    /// Mounting rotation of a sensor about the body's X, Y and Z axes, kept beside its LeverArm.
    /// </summary>
    public class Rotation : IEquatable<Rotation>
    {
        public Rotation()
        {
            X = Angle.Zero;
            Y = Angle.Zero;
            Z = Angle.Zero;
        }

        /// <summary>
        /// Takes the three angles of other; other must not be null, since it is dereferenced.
        /// </summary>
        public Rotation(Rotation other)
        {
            X = other.X;
            Y = other.Y;
            Z = other.Z;
        }

        public Angle X { get; set; }

        public Angle Y { get; set; }

        public Angle Z { get; set; }

        public XElement ToXElement(XName name)
        {
            // The child names match those FromXElement looks up, so a written element reads back
            // unchanged.
            return new XElement(name,
                X.ToXElement(nameof(X)),
                Y.ToXElement(nameof(Y)),
                Z.ToXElement(nameof(Z)));
        }

        /// <summary>
        /// A null element, or a missing child, keeps the current value.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element is null)
                return;

            X = (Angle?)element.Element(nameof(X)) ?? X;
            Y = (Angle?)element.Element(nameof(Y)) ?? Y;
            Z = (Angle?)element.Element(nameof(Z)) ?? Z;
        }

        public bool Equals(Rotation other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
        }

        public override bool Equals(object obj)
        {
            // Also requires the same runtime type, so a derived instance never equals a plain
            // Rotation through this overload.
            return obj is Rotation other && obj.GetType() == GetType() && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes X, then Y, then Z with multiply-by-397 and XOR; unchecked lets the
                // products wrap instead of throwing.
                var hashCode = X.GetHashCode();
                hashCode = (hashCode * 397) ^ Y.GetHashCode();
                hashCode = (hashCode * 397) ^ Z.GetHashCode();
                return hashCode;
            }
        }
    }
}
