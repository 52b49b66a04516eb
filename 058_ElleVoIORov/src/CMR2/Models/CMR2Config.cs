/*
 * Holds the settings for a CMR2 input as a mutable object compared by value: a latency, seven
 * length units and seven Guid data-source ids. The copy constructor, Equals and GetHashCode each
 * cover the same fifteen members, so a copy compares equal to its source until either one is
 * changed. Any new property has to be added in all three places, or copies and comparisons drift
 * apart.
 */
using System;
using ElleVo.Common.Units;

namespace ElleVo.IO.Rov.CMR2.Models
{
    internal class CMR2Config : IEquatable<CMR2Config>
    {
        /// <summary>
        /// Starts with zero latency. Five unit properties begin as Meter through their
        /// initialisers, while the other two units and all ids keep their type defaults.
        /// </summary>
        public CMR2Config()
        {
            Latency = TimeSpan.Zero;
        }

        /// <summary>
        /// Copies field by field. A null argument throws NullReferenceException at the first read.
        /// </summary>
        public CMR2Config(CMR2Config other)
        {
            Latency = other.Latency;
            JetPortBurialDepthUnit = other.JetPortBurialDepthUnit;
            CableTrackerDoBUnit = other.CableTrackerDoBUnit;
            CableTrackerHorizOffsetUnit = other.CableTrackerHorizOffsetUnit;
            CableTrackerVertOffsetUnit = other.CableTrackerVertOffsetUnit;
            CableTrackerAltitudeUnit = other.CableTrackerAltitudeUnit;
            VehicleBurialDepthUnit = other.VehicleBurialDepthUnit;
            VehicleDepthUnit = other.VehicleDepthUnit;

            ShipPositionDataSourceId = other.ShipPositionDataSourceId;
            ShipHeadingDataSourceId = other.ShipHeadingDataSourceId;
            ShipPitchRollDataSourceId = other.ShipPitchRollDataSourceId;
            RovPositionDataSourceId = other.RovPositionDataSourceId;
            UsblDataSourceId = other.UsblDataSourceId;
            RovDccDataSourceId = other.RovDccDataSourceId;
            RovKpDataSourceId = other.RovKpDataSourceId;
        }

        /// <summary>
        /// Latency bounds of 0 to 3 seconds. The Latency setter does not check values against them.
        /// </summary>
        public static TimeSpan MinimumLatency = TimeSpan.FromSeconds(0);
        public static TimeSpan MaximumLatency = TimeSpan.FromSeconds(3);
        public TimeSpan Latency { get; set; }

        public LengthUnit JetPortBurialDepthUnit { get; set; } = LengthUnit.Meter;
        public LengthUnit CableTrackerDoBUnit { get; set; } = LengthUnit.Meter;
        public LengthUnit CableTrackerHorizOffsetUnit { get; set; } = LengthUnit.Meter;
        public LengthUnit CableTrackerVertOffsetUnit { get; set; } = LengthUnit.Meter;
        public LengthUnit CableTrackerAltitudeUnit { get; set; }
        public LengthUnit VehicleBurialDepthUnit { get; set; } = LengthUnit.Meter;
        public LengthUnit VehicleDepthUnit { get; set; }

        public Guid ShipPositionDataSourceId { get; set; }
        public Guid ShipHeadingDataSourceId { get; set; }
        public Guid ShipPitchRollDataSourceId { get; set; }
        public Guid RovPositionDataSourceId { get; set; }
        public Guid UsblDataSourceId { get; set; }
        public Guid RovDccDataSourceId { get; set; }
        public Guid RovKpDataSourceId { get; set; }

        /// <summary>
        /// Compares all fifteen members, evaluating every comparison before combining them, and
        /// returns true only if all match. Units and Guids compare by value, so two separately
        /// built configs with the same settings are equal.
        /// </summary>
        public bool Equals(CMR2Config other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            bool temp1 = Latency.Equals(other.Latency);
            bool temp2 = JetPortBurialDepthUnit == other.JetPortBurialDepthUnit;
            bool temp3 = CableTrackerDoBUnit == other.CableTrackerDoBUnit;
            bool temp4 = CableTrackerHorizOffsetUnit == other.CableTrackerHorizOffsetUnit;
            bool temp5 = CableTrackerVertOffsetUnit == other.CableTrackerVertOffsetUnit;
            bool temp6 = CableTrackerAltitudeUnit == other.CableTrackerAltitudeUnit;
            bool temp7 = VehicleBurialDepthUnit == other.VehicleBurialDepthUnit;
            bool temp8 = VehicleDepthUnit == other.VehicleDepthUnit;

            bool temp9 = ShipPositionDataSourceId.Equals(other.ShipPositionDataSourceId);
            bool temp10 = ShipHeadingDataSourceId.Equals(other.ShipHeadingDataSourceId);
            bool temp11 = ShipPitchRollDataSourceId.Equals(other.ShipPitchRollDataSourceId);
            bool temp12 = RovPositionDataSourceId.Equals(other.RovPositionDataSourceId);
            bool temp13 = UsblDataSourceId.Equals(other.UsblDataSourceId);
            bool temp14 = RovDccDataSourceId.Equals(other.RovDccDataSourceId);
            bool temp15 = RovKpDataSourceId.Equals(other.RovKpDataSourceId);

            return temp1 && temp2 && temp3 && temp4 && temp5 && temp6 && temp7 && temp8 &&
                   temp9 && temp10 && temp11 && temp12 && temp13 && temp14 && temp15;
        }

        /// <summary>
        /// The exact-type check means an instance of a derived type never equals a plain
        /// CMR2Config. This keeps the comparison symmetric.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((CMR2Config)obj);
        }

        /// <summary>
        /// Folds the same fifteen members used by Equals, so equal configs always give equal
        /// hashes. Every member is settable, so a config should not be changed while it is a key in
        /// a hash-based collection.
        /// </summary>
        public override int GetHashCode()
        {
            // unchecked lets the repeated multiply by 397 wrap around instead of throwing in a
            // checked context. Each step is h = h * 397 ^ next; for h = 2 and a unit that casts to
            // 1, this gives 794 ^ 1 = 795.
            unchecked
            {
                return (((((((((((((Latency.GetHashCode()*397 ^ (int) JetPortBurialDepthUnit)*397 ^ (int) CableTrackerDoBUnit)*397 ^ (int) CableTrackerHorizOffsetUnit)*397 ^ (int) CableTrackerVertOffsetUnit)*397 ^ (int) CableTrackerAltitudeUnit)*397 ^ (int) VehicleBurialDepthUnit)*397 ^ (int) VehicleDepthUnit)*397 ^ ShipPositionDataSourceId.GetHashCode())*397 ^ ShipHeadingDataSourceId.GetHashCode())*397 ^ ShipPitchRollDataSourceId.GetHashCode())*397 ^ RovPositionDataSourceId.GetHashCode())*397 ^ UsblDataSourceId.GetHashCode())*397 ^ RovDccDataSourceId.GetHashCode())*397 ^ RovKpDataSourceId.GetHashCode();
            }
        }
    }
}
