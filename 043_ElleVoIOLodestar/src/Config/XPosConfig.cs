/*
 * Holds the three lever-arm lengths for XPos; the copy constructor copies each one, and Equals
 * treats two instances as equal when all three lengths match by Length.Equals, with null never
 * equal.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.Lodestar.Config
{
    internal partial class XPosConfig : BindableObject, IEquatable<XPosConfig>
    {
        public XPosConfig(XPosConfig other)
        {
            Forward = other.Forward;
            Down = other.Down;
            Starboard = other.Starboard;
        }

        public Length Forward { get; set; }

        public Length Starboard { get; set; }

        public Length Down { get; set; }

        #region IEquatable<XPosConfig>

        public bool Equals(XPosConfig other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return Forward.Equals(other.Forward) && Down.Equals(other.Down) && Starboard.Equals(other.Starboard);
        }

        #endregion
    }
}
