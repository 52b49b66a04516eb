/*
 * Holds the maximum velocity for Zupt, starting at Speed.Zero until set; the copy constructor
 * copies it, and Equals compares it by Speed.Equals, with null never equal.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.Lodestar.Config
{
    internal class ZuptConfig : BindableObject, IEquatable<ZuptConfig>
    {
        public ZuptConfig()
        {
            MaxVelocity = Speed.Zero;
        }

        public ZuptConfig(ZuptConfig other)
        {
            MaxVelocity = other.MaxVelocity;
        }

        public Speed MaxVelocity { get; set; }

        #region IEquatable<ZuptConfig>

        public bool Equals(ZuptConfig other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return MaxVelocity.Equals(other.MaxVelocity);
        }

        #endregion
    }
}
