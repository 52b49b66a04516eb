/*
 * Holds the settings for one Nereus output: a latency, a line-ending choice, display and output
 * units, and the Guid ids of the data sources it reads. A new instance starts at zero latency with
 * CRLF endings. The copy constructor clones another instance property by property. Equals and
 * GetHashCode compare and hash the same set of instance properties. Adding a property means adding
 * it in all three places, or copies will lose it and equality will ignore it.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Units;

namespace ElleVo.IO.Rov.Nereus.Models
{
    class NereusConfig : IEquatable<NereusConfig>
    {
        /// <summary>
        /// Yields the four line-ending choices paired with their display labels, in the order None,
        /// CRLF, LF, CR; as an iterator it builds fresh tuples on every enumeration.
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


        /// <summary>
        /// Static bounds of 0 and 3 seconds for Latency; nothing in this class clamps Latency to
        /// them.
        /// </summary>
        public static TimeSpan MinimumLatency = TimeSpan.FromSeconds(0);
        public static TimeSpan MaximumLatency = TimeSpan.FromSeconds(3);

        /// <summary>
        /// These initializers run for every constructor; the default constructor keeps them, while
        /// the copy constructor then overwrites them from the source. Data source ids that are
        /// never set stay Guid.Empty.
        /// </summary>
        public ForceUnit UmbilicalTensionUnit { get; set; } = ForceUnit.Kilogram;
        public SpeedUnit SpeedUnit { get; set; } = SpeedUnit.MetersPerSecond;
        public LengthUnit BurialDepthUnit { get; set; } = LengthUnit.Meter;

        public Guid ShipPositionDataSourceId { get; set; } = Guid.Empty;
        public Guid ShipSpeedDataSourceId { get; set; } = Guid.Empty;
        public SpeedUnit SpeedOutUnit { get; set; } = SpeedUnit.MetersPerSecond;
        public Guid RovReferenceVehicleHeadingDataSourceId { get; set; } = Guid.Empty;
        public Guid DepthDataSourceId { get; set; } = Guid.Empty;
        public Guid ToolPositionDataSourceId { get; set; } = Guid.Empty;
        public Guid ToolDepthDataSourceId { get; set; } = Guid.Empty;
        public Guid VehicleReferenceHeadingDataSourceId { get; set; } = Guid.Empty;
        public Guid UsblDataSourceId { get; set; } = Guid.Empty;
        public Guid LceTensionDataSourceId { get; set; } = Guid.Empty;
        public ForceUnit TensionOutUnit { get; set; } = ForceUnit.Kilogram;
        public Guid KpDataSourceId { get; set; } = Guid.Empty;


        /// <summary>
        /// Sets only Latency and LineEndingOption; the units declared without initializers, such as
        /// UmbilicalPayoutUnit and DepthOutUnit, stay at their enum's default value, the member
        /// numbered zero.
        /// </summary>
        public NereusConfig()
        {

            Latency = TimeSpan.Zero;
            LineEndingOption = LineEndingOption.CRLF;
        }

        /// <summary>
        /// Copies every instance property from other, so the result Equals other and has the same
        /// hash; a null other throws NullReferenceException at the first read.
        /// </summary>
        public NereusConfig(NereusConfig other)
        {
            Latency = other.Latency;
            LineEndingOption = other.LineEndingOption;

            UmbilicalPayoutUnit = other.UmbilicalPayoutUnit;
            UmbilicalTensionUnit = other.UmbilicalTensionUnit;
            SpeedUnit = other.SpeedUnit;
            NewTravelUnit = other.NewTravelUnit;
            TotalTravelUnit = other.TotalTravelUnit;
            BurialDepthUnit = other.BurialDepthUnit;
            SubDepthUnit = other.SubDepthUnit;
            ShipPositionDataSourceId = other.ShipPositionDataSourceId;
            ShipSpeedDataSourceId = other.ShipSpeedDataSourceId;
            RovReferenceVehicleHeadingDataSourceId = other.RovReferenceVehicleHeadingDataSourceId;
            DepthDataSourceId = other.DepthDataSourceId;
            ToolPositionDataSourceId = other.ToolPositionDataSourceId;
            ToolDepthDataSourceId = other.ToolDepthDataSourceId;
            VehicleReferenceHeadingDataSourceId = other.VehicleReferenceHeadingDataSourceId;
            UsblDataSourceId = other.UsblDataSourceId;
            LceTensionDataSourceId = other.LceTensionDataSourceId;
            KpDataSourceId = other.KpDataSourceId;
            SpeedOutUnit = other.SpeedOutUnit;

            DepthOutUnit = other.DepthOutUnit;
            UsblOutUnit = other.UsblOutUnit;
            TensionOutUnit = other.TensionOutUnit;
            KpOutUnit = other.KpOutUnit;
        }

        public TimeSpan Latency { get; set; }
        public LineEndingOption LineEndingOption { get; set; }

        public LengthUnit UmbilicalPayoutUnit { get; set; }
        public LengthUnit NewTravelUnit { get; set; }
        public LengthUnit TotalTravelUnit { get; set; }

        public LengthUnit SubDepthUnit { get; set; }

        public LengthUnit DepthOutUnit { get; set; }
        public LengthUnit UsblOutUnit { get; set; }
        public LengthUnit KpOutUnit { get; set; }


        /// <summary>
        /// Null gives false and the same reference gives true before the property-by-property
        /// check; the &amp;&amp; chain stops at the first mismatch. Guids compare by value and
        /// enums by their numbers.
        /// </summary>
        public bool Equals(NereusConfig other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return Latency.Equals(other.Latency) && LineEndingOption == other.LineEndingOption &&
            UmbilicalPayoutUnit == other.UmbilicalPayoutUnit && UmbilicalTensionUnit == other.UmbilicalTensionUnit && SpeedUnit == other.SpeedUnit && NewTravelUnit == other.NewTravelUnit && TotalTravelUnit == other.TotalTravelUnit && BurialDepthUnit == other.BurialDepthUnit && SubDepthUnit == other.SubDepthUnit &&
               ShipPositionDataSourceId.Equals(other.ShipPositionDataSourceId) &&
               ShipSpeedDataSourceId.Equals(other.ShipSpeedDataSourceId) && SpeedOutUnit == other.SpeedOutUnit &&
               RovReferenceVehicleHeadingDataSourceId.Equals(other.RovReferenceVehicleHeadingDataSourceId) && DepthDataSourceId.Equals(other.DepthDataSourceId) && DepthOutUnit == other.DepthOutUnit &&
               ToolPositionDataSourceId.Equals(other.ToolPositionDataSourceId) &&
               ToolDepthDataSourceId.Equals(other.ToolDepthDataSourceId)  &&
               VehicleReferenceHeadingDataSourceId.Equals(other.VehicleReferenceHeadingDataSourceId) && UsblDataSourceId.Equals(other.UsblDataSourceId) && UsblOutUnit == other.UsblOutUnit &&
               LceTensionDataSourceId.Equals(other.LceTensionDataSourceId) && TensionOutUnit == other.TensionOutUnit && KpDataSourceId.Equals(other.KpDataSourceId) && KpOutUnit == other.KpOutUnit;
        }
        /// <summary>
        /// The exact-type check means an instance of a derived class never equals a base instance,
        /// even with equal properties, which keeps Equals symmetric.
        /// </summary>
        public override bool Equals(object obj)
        {
            if ( obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;
            return Equals((NereusConfig)obj);
        }

        /// <summary>
        /// Folds each property in the same order as Equals as hash = hash * 397 ^ next, since *
        /// binds tighter than ^, so equal configs hash alike; for example, a running hash of 1 and
        /// a next value of 2 give 397 ^ 2 = 399. The multiplication wraps on overflow unless the
        /// build enables checked arithmetic. Every property is settable, so the hash changes when
        /// one is set; an instance should not be changed while it is a key in a hashed collection.
        /// </summary>
        public override int GetHashCode()
        {
            return ((((((((((((((((((((((Latency.GetHashCode() * 397 ^ (int)LineEndingOption) * 397 ^ (int)UmbilicalPayoutUnit) * 397 ^ (int)UmbilicalTensionUnit) * 397 ^ (int)SpeedUnit) * 397 ^ (int)NewTravelUnit) * 397 ^ (int)TotalTravelUnit) * 397 ^ (int)BurialDepthUnit) * 397 ^ (int)SubDepthUnit) * 397 ^ ShipPositionDataSourceId.GetHashCode()) * 397 ^ ShipSpeedDataSourceId.GetHashCode()) * 397 ^ (int)SpeedOutUnit) * 397 ^
                RovReferenceVehicleHeadingDataSourceId.GetHashCode()) * 397 ^ DepthDataSourceId.GetHashCode()) * 397 ^ (int)DepthOutUnit) * 397 ^ ToolPositionDataSourceId.GetHashCode()) * 397 ^ ToolDepthDataSourceId.GetHashCode()) * 397 ^ VehicleReferenceHeadingDataSourceId.GetHashCode()) * 397 ^ UsblDataSourceId.GetHashCode()) * 397 ^ (int)UsblOutUnit) * 397 ^ LceTensionDataSourceId.GetHashCode()) * 397 ^ (int)TensionOutUnit) * 397 ^ KpDataSourceId.GetHashCode()) * 397 ^ (int)KpOutUnit;
        }
    }
}
