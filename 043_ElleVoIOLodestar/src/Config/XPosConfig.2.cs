using System;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.Lodestar.Config
{
    class XPosConfig : BindableObject, IEquatable<XPosConfig>
    {
        public XPosConfig()
        {
            Forward = Length.Invalid;
            Starboard = Length.Invalid;
            Down = Length.Invalid;
        }

        /// <summary>
        /// Throws NullReferenceException when other is null.
        /// </summary>
        public XPosConfig(XPosConfig other)
        {
            Forward = other.Forward;
            Starboard = other.Starboard;
            Down = other.Down;
        }

        public Length Forward { get; set; }
        public Length Starboard { get; set; }
        public Length Down { get; set; }

        #region IEquatable<XPosConfig>
        public bool Equals(XPosConfig other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Forward.Equals(other.Forward) && Starboard.Equals(other.Starboard) && Down.Equals(other.Down);
        }
        #endregion

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Exact type match, so an instance of a derived type never equals a base-type instance
            // even when all three lengths match.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((XPosConfig)obj);
        }

        /// <summary>
        /// All three properties have setters, so changing one alters the hash; mutating an instance
        /// stored as a dictionary key or in a hash set loses it.
        /// </summary>
        public override int GetHashCode()
        {
            // Lets the multiply-xor wrap on overflow rather than throw.
            unchecked
            {
                var hashCode = Forward.GetHashCode();
                hashCode = (hashCode * 397) ^ Starboard.GetHashCode();
                hashCode = (hashCode * 397) ^ Down.GetHashCode();
                return hashCode;
            }
        }
    }
}
