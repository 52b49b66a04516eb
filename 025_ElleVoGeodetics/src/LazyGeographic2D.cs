/*
 * Wraps a geographic coordinate and defers its projection until first asked for. Setting
 * Geographic2D, which the constructor, Create and the implicit conversion all do, swaps in a fresh
 * Lazy, so the projected value always matches the current geographic one. Equality and hashing
 * look only at the geographic coordinate, never at the projection.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.Geodetics
{
    /// <summary>
    /// Models an <see cref="Geographic2D"/> and stores an associated <see cref="Projected2D" /> that is converted 
    /// to lazily when only the source object, <see cref="Geographic2D" />, is initially provided in the constructor,
    /// as with <see cref="Create(Geographic2D)"/> and the CTOR, <see cref="LazyGeographic2D(Geographic2D)"/>
    /// </summary>
    public class LazyGeographic2D : IEquatable<LazyGeographic2D>
    {
        private Geographic2D geographic2D;
        private Lazy<Projected2D> lazyProjected2D;

        /// <summary>
        /// Each read builds a new instance through CreateInvalid, so two reads are equal by Equals
        /// but not by reference.
        /// </summary>
        public static LazyGeographic2D Invalid => CreateInvalid();

        public static LazyGeographic2D CreateInvalid()
        {
            return Create(Geographic2D.Invalid);
        }

        public static LazyGeographic2D Create(Geographic2D value)
        {
            return new LazyGeographic2D(value);
        }

        public LazyGeographic2D(Geographic2D initialValue)
        {
            Geographic2D = initialValue;
        }
        public static implicit operator LazyGeographic2D(Geographic2D value)
        {
            return Create(value);
        }
        public static implicit operator Geographic2D(LazyGeographic2D value)
        {
            return value.Geographic2D;
        }
        public static explicit operator Projected2D(LazyGeographic2D value)
        {
            return value.Projected2D;
        }

        public Geographic2D Geographic2D
        {
            get => geographic2D;
            set
            {
                geographic2D = value;
                // A new Lazy on every set drops any earlier projection; passing true makes it
                // thread-safe, so concurrent first reads run ToProjected2D at most once.
                lazyProjected2D = new Lazy<Projected2D>(() => geographic2D.ToProjected2D(), true);
            }
        }
        /// <summary>
        /// The first read runs the conversion and later reads return the cached result.
        /// </summary>
        public Projected2D Projected2D => lazyProjected2D.Value;

        /// <summary>
        /// A null coordinate counts as invalid.
        /// </summary>
        public bool IsValid => geographic2D != null && geographic2D.IsValid;
        public bool IsInvalid => !IsValid;

        #region IEquatable

        public bool Equals(LazyGeographic2D other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other)) return true;
            // Static object.Equals treats two null coordinates as equal and otherwise uses
            // Geographic2D's own Equals.
            return Equals(geographic2D, other.geographic2D);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj)) return true;
            // The exact type check keeps a subclass instance from equalling a base instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((LazyGeographic2D)obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same field that Equals compares, using 0 for null, so equal instances
            // hash alike.
            return geographic2D != null ? geographic2D.GetHashCode() : 0;
        }
        #endregion

    }
}
