/*
 * Gives XPosConfig value equality over Forward, Starboard and Down, which start as Length.Invalid;
 * the object overload rules out null, identity and other runtime types before calling the typed
 * Equals.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.Lodestar.Config
{
    partial class XPosConfig
    {
        public XPosConfig()
        {
            Forward = Length.Invalid;
            Starboard = Length.Invalid;
            Down = Length.Invalid;
        }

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
            // Exact type match, so a derived instance never equals a base one, keeping equality
            // symmetric.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((XPosConfig)obj);
        }

        public override int GetHashCode()
        {
            // Lets the multiply-by-397 mixing wrap on overflow rather than throw.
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
