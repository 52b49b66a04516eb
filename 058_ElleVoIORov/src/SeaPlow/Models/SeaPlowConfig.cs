/*
 * Holds the settings for SeaPlow output: a latency, a line-ending choice, the unit each measured
 * quantity is reported in, and the Guids chosen for ROV heading, ROV linear velocity, LCE tension
 * and LCE count. A new instance starts with zero latency, CRLF endings and the unit defaults from
 * the property initializers, and the copy constructor duplicates every property of another
 * instance. Equals and GetHashCode use that same full set of properties, so two configs with
 * identical settings compare equal and hash alike.
 */
using ElleVo.Common.Units;
using System;
using System.Collections.Generic;


namespace ElleVo.IO.Rov.SeaPlow.Models
{
    /// <summary>
    /// Equality and hash depend on settable properties, so an instance must not be changed while it
    /// is a dictionary key or sits in a hash-based set.
    /// </summary>
    class SeaPlowConfig : IEquatable<SeaPlowConfig>
    {
        /// <summary>
        /// Property initializers for the unit properties run before this body, so only latency and
        /// line ending are set here; DistanceTravelledUnit, ShipTowOutUnit, LceCountOutputUnit and
        /// the Guid properties keep their type defaults.
        /// </summary>
        public SeaPlowConfig()
        {
            Latency = TimeSpan.Zero;
            LineEndingOption = LineEndingOption.CRLF;
        }

        /// <summary>
        /// Copies each property of other one by one, overwriting what the initializers set. other
        /// must not be null, or the first read throws NullReferenceException. A property added to
        /// the class needs a line here as well as in Equals and GetHashCode, or copies will keep
        /// its initializer value instead.
        /// </summary>
        public SeaPlowConfig(SeaPlowConfig other)
        {
            Latency = other.Latency;
            LineEndingOption = other.LineEndingOption;
            PortPullUnit = other.PortPullUnit;
            StbdPullUnit = other.StbdPullUnit;
            AsLaidTensionUnit = other.AsLaidTensionUnit;
            DepressorHeightUnit = other.DepressorHeightUnit;
            TrenchDepthUnit = other.TrenchDepthUnit;
            SubDepthUnit = other.SubDepthUnit;
            FwdPortSkidHeightUnit = other.FwdPortSkidHeightUnit;
            FwdStbdSkidHeightUnit = other.FwdStbdSkidHeightUnit;
            AftPortSkidHeightUnit = other.AftPortSkidHeightUnit;
            AftStbdSkidHeightUnit = other.AftStbdSkidHeightUnit;
            AltitudeUnit = other.AltitudeUnit;
            SpeedUnit = other.SpeedUnit;
            DistanceTravelledUnit = other.DistanceTravelledUnit;
            ShipTowTensionUnit = other.ShipTowTensionUnit;
            ShipTowOutUnit = other.ShipTowOutUnit;
            BurialDepthUnit = other.BurialDepthUnit;
            RovHeadingDataSourceId = other.RovHeadingDataSourceId;
            RovLinearVelocityDataSourceId = other.RovLinearVelocityDataSourceId;
            RovSpeedOutputUnit = other.RovSpeedOutputUnit;
            LceTensionDataSourceId = other.LceTensionDataSourceId;
            LceDataOutputUnit = other.LceDataOutputUnit;
            LceCountDataSourceId = other.LceCountDataSourceId;
            LceCountOutputUnit = other.LceCountOutputUnit;
        }

        /// <summary>
        /// Pairs each option with its display label in a fixed order: None, CRLF, LF, CR. Because
        /// this is an iterator, every enumeration builds fresh tuples and callers cannot alter the
        /// list.
        /// </summary>
        public static IEnumerable<Tuple<LineEndingOption, string>> LineEndingOptions
        {
            get
            {
                yield return Tuple.Create(LineEndingOption.None, "None");
                yield return Tuple.Create(LineEndingOption.CRLF, "CRLF");
                yield return Tuple.Create(LineEndingOption.LF, "LF");
                yield return Tuple.Create(LineEndingOption.CR, "CR");
            }
        }

        public TimeSpan Latency { get; set; }

        /// <summary>
        /// These are public static fields that bound latency to 0 through 3 seconds; the Latency
        /// property does not apply them, so any range check is up to whoever sets it.
        /// </summary>
        public static TimeSpan MinimumLatency = TimeSpan.FromSeconds(0);
        public static TimeSpan MaximumLatency = TimeSpan.FromSeconds(3);

        /// <summary>
        /// Takes one of the values listed by LineEndingOptions; the parameterless constructor sets
        /// it to CRLF and the copy constructor copies it as-is.
        /// </summary>
        public LineEndingOption LineEndingOption { get; set; }

        public ForceUnit PortPullUnit { get; set; } = ForceUnit.Kilonewton;
        public ForceUnit StbdPullUnit { get; set; } = ForceUnit.Kilonewton;
        public ForceUnit AsLaidTensionUnit { get; set; } = ForceUnit.Kilonewton;
        public LengthUnit DepressorHeightUnit { get; set; } = LengthUnit.Meter;
        public LengthUnit TrenchDepthUnit { get; set; } = LengthUnit.Meter;
        public LengthUnit SubDepthUnit { get; set; } = LengthUnit.Meter;
        public LengthUnit FwdPortSkidHeightUnit { get; set; } = LengthUnit.Meter;
        public LengthUnit FwdStbdSkidHeightUnit { get; set; } = LengthUnit.Meter;
        public LengthUnit AftPortSkidHeightUnit { get; set; } = LengthUnit.Meter;
        public LengthUnit AftStbdSkidHeightUnit { get; set; } = LengthUnit.Meter;
        public LengthUnit AltitudeUnit { get; set; } = LengthUnit.Meter;
        public SpeedUnit SpeedUnit { get; set; } = SpeedUnit.MeterPerSecond;
        /// <summary>
        /// With no initializer, this property, ShipTowOutUnit and LceCountOutputUnit start at the
        /// zero value of LengthUnit rather than at an explicit Meter.
        /// </summary>
        public LengthUnit DistanceTravelledUnit { get; set; }
        public ForceUnit ShipTowTensionUnit { get; set; } = ForceUnit.Kilonewton;
        public LengthUnit ShipTowOutUnit { get; set; }
        public LengthUnit BurialDepthUnit { get; set; } = LengthUnit.Meter;
        public Guid RovHeadingDataSourceId { get; set; }
        public Guid RovLinearVelocityDataSourceId { get; set; }
        public SpeedUnit RovSpeedOutputUnit { get; set; } = SpeedUnit.MeterPerSecond;
        public Guid LceTensionDataSourceId { get; set; }
        public ForceUnit LceDataOutputUnit { get; set; } = ForceUnit.Kilonewton;
        public Guid LceCountDataSourceId { get; set; }
        public LengthUnit LceCountOutputUnit { get; set; }

        #region Equals and GetHashCode
        /// <summary>
        /// Returns false on null and true on the same reference, then requires every property to
        /// match: Latency uses TimeSpan equality, the units compare as enums and the source ids as
        /// Guids.
        /// </summary>
        public bool Equals(SeaPlowConfig other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Latency.Equals(other.Latency) &&
                LineEndingOption == other.LineEndingOption &&
                   PortPullUnit == other.PortPullUnit &&
                   StbdPullUnit == other.StbdPullUnit &&
                   AsLaidTensionUnit == other.AsLaidTensionUnit &&
                   DepressorHeightUnit == other.DepressorHeightUnit &&
                   TrenchDepthUnit == other.TrenchDepthUnit &&
                   SubDepthUnit == other.SubDepthUnit &&
                   FwdPortSkidHeightUnit == other.FwdPortSkidHeightUnit &&
                   FwdStbdSkidHeightUnit == other.FwdStbdSkidHeightUnit &&
                   AftPortSkidHeightUnit == other.AftPortSkidHeightUnit &&
                   AftStbdSkidHeightUnit == other.AftStbdSkidHeightUnit &&
                   AltitudeUnit == other.AltitudeUnit &&
                   SpeedUnit == other.SpeedUnit &&
                   DistanceTravelledUnit == other.DistanceTravelledUnit &&
                   ShipTowTensionUnit == other.ShipTowTensionUnit &&
                   ShipTowOutUnit == other.ShipTowOutUnit &&
                   BurialDepthUnit == other.BurialDepthUnit &&
                   RovHeadingDataSourceId.Equals(other.RovHeadingDataSourceId) &&
                   RovLinearVelocityDataSourceId.Equals(other.RovLinearVelocityDataSourceId) &&
                   RovSpeedOutputUnit == other.RovSpeedOutputUnit &&
                   LceTensionDataSourceId.Equals(other.LceTensionDataSourceId) &&
                   LceDataOutputUnit == other.LceDataOutputUnit &&
                   LceCountDataSourceId.Equals(other.LceCountDataSourceId) &&
                   LceCountOutputUnit == other.LceCountOutputUnit;
        }

        /// <summary>
        /// Because GetType must match exactly, an instance of a derived type never equals a
        /// SeaPlowConfig, even with identical settings. After that check the cast cannot fail, and
        /// the typed Equals does the comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((SeaPlowConfig)obj);
        }

        /// <summary>
        /// Folds the same properties as Equals into one int. Each step multiplies the running value
        /// by 397 and XORs in the next member, and unchecked lets the multiplication wrap on
        /// overflow instead of throwing. For example, a running value of 1 and a member whose value
        /// is 2 give 1 * 397 = 397, then 397 ^ 2 = 399.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Latency.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)LineEndingOption;
                hashCode = (hashCode * 397) ^ (int)PortPullUnit;
                hashCode = (hashCode * 397) ^ (int)StbdPullUnit;
                hashCode = (hashCode * 397) ^ (int)AsLaidTensionUnit;
                hashCode = (hashCode * 397) ^ (int)DepressorHeightUnit;
                hashCode = (hashCode * 397) ^ (int)TrenchDepthUnit;
                hashCode = (hashCode * 397) ^ (int)SubDepthUnit;
                hashCode = (hashCode * 397) ^ (int)FwdPortSkidHeightUnit;
                hashCode = (hashCode * 397) ^ (int)FwdStbdSkidHeightUnit;
                hashCode = (hashCode * 397) ^ (int)AftPortSkidHeightUnit;
                hashCode = (hashCode * 397) ^ (int)AftStbdSkidHeightUnit;
                hashCode = (hashCode * 397) ^ (int)AltitudeUnit;
                hashCode = (hashCode * 397) ^ (int)SpeedUnit;
                hashCode = (hashCode * 397) ^ (int)DistanceTravelledUnit;
                hashCode = (hashCode * 397) ^ (int)ShipTowTensionUnit;
                hashCode = (hashCode * 397) ^ (int)ShipTowOutUnit;
                hashCode = (hashCode * 397) ^ (int)BurialDepthUnit;
                hashCode = (hashCode * 397) ^ RovHeadingDataSourceId.GetHashCode();
                hashCode = (hashCode * 397) ^ RovLinearVelocityDataSourceId.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)RovSpeedOutputUnit;
                hashCode = (hashCode * 397) ^ LceTensionDataSourceId.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)LceDataOutputUnit;
                hashCode = (hashCode * 397) ^ LceCountDataSourceId.GetHashCode();
                hashCode = (hashCode * 397) ^ LceCountOutputUnit.GetHashCode();
                return hashCode;
            }
        }
        #endregion
    }
}
