/*
 * Config for a UDP port: PortConfig plus HoldOff, copied by the copy constructor.
 */
using System;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.Lodestar.Config
{
    internal class LodestarUdpPortConfig : PortConfig, IEquatable<LodestarUdpPortConfig>
    {
        public LodestarUdpPortConfig() : base() { }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other"></param>
        public LodestarUdpPortConfig(LodestarUdpPortConfig other)
            : base(other)
        {
            HoldOff = other.HoldOff;
        }

        /// <summary>
        /// Time between individual messages
        /// </summary>
        public TimeSpan HoldOff { get; set; }

        public bool Equals(LodestarUdpPortConfig other)
        {
            if (other == null) { return false; }
            if (ReferenceEquals(this, other)) { return true; }
            // Only HoldOff is compared; fields from PortConfig do not affect equality.
            return HoldOff.Equals(other.HoldOff);
        }
    }
}
