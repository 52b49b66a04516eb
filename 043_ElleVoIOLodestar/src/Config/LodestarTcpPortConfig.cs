/*
 * Config for a TCP port: PortConfig plus HoldOff. The copy constructor copies the base and
 * HoldOff.
 */
using System;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.Lodestar.Config
{
    internal class LodestarTcpPortConfig : PortConfig, IEquatable<LodestarTcpPortConfig>
    {
        public LodestarTcpPortConfig()
            : base()
        { }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="other"></param>
        public LodestarTcpPortConfig(LodestarTcpPortConfig other)
            : base(other)
        {
            HoldOff = other.HoldOff;
        }

        /// <summary>
        /// Time between individual messages
        /// </summary>
        public TimeSpan HoldOff { get; set; }

        public bool Equals(LodestarTcpPortConfig other)
        {
            if (other == null) { return false; }
            if (ReferenceEquals(this, other)) { return true; }
            // Only HoldOff is compared. Nothing from PortConfig, such as Id or Name, affects
            // equality.
            return HoldOff.Equals(other.HoldOff);
        }
    }
}
