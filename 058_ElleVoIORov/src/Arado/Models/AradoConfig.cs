/*
 * Holds a set of unit choices, a latency and nine Guid data source ids, with ways to copy them,
 * write them to XML, read them from XML and compare them. A new instance starts from defaults, and
 * FromXElement then overwrites only the values whose child elements are present, so reading a
 * partial XML keeps the current values for the rest. ToXElement writes every property under a
 * fixed child name and FromXElement reads the same names back, so the two must be changed
 * together. Equals and the copy constructor both cover the same fifteen instance properties, so a
 * copy compares equal to its source until one of them is changed.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System;
using System.Xml.Linq;

namespace ElleVo.IO.Rov.Arado.Models
{
    internal class AradoConfig : IEquatable<AradoConfig>
    {
        /// <summary>
        /// Sets Latency, three units and eight of the nine ids explicitly; UmbilicalTensionUnit,
        /// AsLaidTensionUnit and VesselHeadingDataSourceId stay at their type defaults, which for
        /// the Guid is also Guid.Empty.
        /// </summary>
        public AradoConfig()
        {
            Latency = TimeSpan.Zero;
            TowTensionUnit = ForceUnit.Pound;
            PlowSpeedUnit = SpeedUnit.FeetPerMinute;
            PlowDepthUnit = LengthUnit.Foot;
            VesselGeographic2DDataSourceId = Guid.Empty;
            VesselLinearVelocityDataSourceId = Guid.Empty;
            PlowGeographic2DDataSourceId = Guid.Empty;
            PlowElevationDataSourceId = Guid.Empty;
            KpDataSourceId = Guid.Empty;
            WaterDepthDataSourceId = Guid.Empty;
            TensionDataSourceId = Guid.Empty;
            LeverArmDataSourceId = Guid.Empty;
        }

        /// <summary>
        /// Copies every property one by one, so later edits to either instance do not change the
        /// TimeSpan or Guid values of the other; a null other throws NullReferenceException.
        /// </summary>
        public AradoConfig(AradoConfig other)
        {
            Latency = other.Latency;
            TowTensionUnit = other.TowTensionUnit;
            UmbilicalTensionUnit = other.UmbilicalTensionUnit;
            PlowSpeedUnit = other.PlowSpeedUnit;
            PlowDepthUnit = other.PlowDepthUnit;
            AsLaidTensionUnit = other.AsLaidTensionUnit;
            VesselGeographic2DDataSourceId = other.VesselGeographic2DDataSourceId;
            VesselHeadingDataSourceId = other.VesselHeadingDataSourceId;
            VesselLinearVelocityDataSourceId = other.VesselLinearVelocityDataSourceId;
            PlowGeographic2DDataSourceId = other.PlowGeographic2DDataSourceId;
            PlowElevationDataSourceId = other.PlowElevationDataSourceId;
            KpDataSourceId = other.KpDataSourceId;
            WaterDepthDataSourceId = other.WaterDepthDataSourceId;
            TensionDataSourceId = other.TensionDataSourceId;
            LeverArmDataSourceId = other.LeverArmDataSourceId;
        }

        /// <summary>
        /// Each property becomes a child element named after it; LINQ to XML writes the TimeSpan as
        /// an xs:duration string, for example 3 seconds as PT3S, which the nullable TimeSpan cast
        /// in FromXElement reads back.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Latency", Latency),
                new XElement("TowTensionUnit", TowTensionUnit),
                new XElement("UmbilicalTensionUnit", UmbilicalTensionUnit),
                new XElement("PlowSpeedUnit", PlowSpeedUnit),
                new XElement("PlowDepthUnit", PlowDepthUnit),
                new XElement("AsLaidTensionUnit", AsLaidTensionUnit),
                new XElement("VesselGeographic2DDataSourceId", VesselGeographic2DDataSourceId),
                new XElement("VesselHeadingDataSourceId", VesselHeadingDataSourceId),
                new XElement("VesselLinearVelocityDataSourceId", VesselLinearVelocityDataSourceId),
                new XElement("PlowGeographic2DDataSourceId", PlowGeographic2DDataSourceId),
                new XElement("PlowElevationDataSourceId", PlowElevationDataSourceId),
                new XElement("KpDataSourceId", KpDataSourceId),
                new XElement("WaterDepthDataSourceId", WaterDepthDataSourceId),
                new XElement("TensionDataSourceId", TensionDataSourceId),
                new XElement("LeverArmDataSourceId", LeverArmDataSourceId));
        }

        /// <summary>
        /// A null element leaves the instance unchanged. For each value, a missing child element
        /// makes the nullable cast return null, so ?? keeps the current value; for example XML
        /// holding only &lt;Latency&gt;PT1S&lt;/Latency&gt; sets Latency to 1 s and leaves the
        /// other fourteen properties as they were. A child that is present but not a valid duration
        /// or Guid makes the cast throw FormatException, after which the assignments made earlier
        /// in this method have already taken effect.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null) return;
            Latency = (TimeSpan?)element.Element("Latency") ?? Latency;
            // The current value is passed as the fallback, matching the ?? pattern used for the
            // TimeSpan and Guid values.
            TowTensionUnit = element.GetElementValue("TowTensionUnit", TowTensionUnit);
            PlowSpeedUnit = element.GetElementValue("PlowSpeedUnit", PlowSpeedUnit);
            PlowDepthUnit = element.GetElementValue("PlowDepthUnit", PlowDepthUnit);

            UmbilicalTensionUnit = element.GetElementValue("UmbilicalTensionUnit", UmbilicalTensionUnit);
            AsLaidTensionUnit = element.GetElementValue("AsLaidTensionUnit", AsLaidTensionUnit);

            VesselGeographic2DDataSourceId = (Guid?)element.Element("VesselGeographic2DDataSourceId") ?? VesselGeographic2DDataSourceId;
            VesselHeadingDataSourceId = (Guid?)element.Element("VesselHeadingDataSourceId") ?? VesselHeadingDataSourceId;
            VesselLinearVelocityDataSourceId = (Guid?)element.Element("VesselLinearVelocityDataSourceId") ?? VesselLinearVelocityDataSourceId;
            PlowGeographic2DDataSourceId = (Guid?)element.Element("PlowGeographic2DDataSourceId") ?? PlowGeographic2DDataSourceId;
            PlowElevationDataSourceId = (Guid?)element.Element("PlowElevationDataSourceId") ?? PlowElevationDataSourceId;
            KpDataSourceId = (Guid?)element.Element("KpDataSourceId") ?? KpDataSourceId;
            WaterDepthDataSourceId = (Guid?)element.Element("WaterDepthDataSourceId") ?? WaterDepthDataSourceId;
            TensionDataSourceId = (Guid?)element.Element("TensionDataSourceId") ?? TensionDataSourceId;
            LeverArmDataSourceId = (Guid?)element.Element("LeverArmDataSourceId") ?? LeverArmDataSourceId;
        }
        /// <summary>
        /// Static bounds for Latency of 0 s and 3 s; they are fields rather than constants and take
        /// no part in Equals or the XML.
        /// </summary>
        public static TimeSpan MinimumLatency = TimeSpan.FromSeconds(0);
        public static TimeSpan MaximumLatency = TimeSpan.FromSeconds(3);
        public TimeSpan Latency { get; set; }
        public ForceUnit TowTensionUnit { get; set; }
        public ForceUnit UmbilicalTensionUnit { get; set; }
        public SpeedUnit PlowSpeedUnit { get; set; }
        public LengthUnit PlowDepthUnit { get; set; }
        public ForceUnit AsLaidTensionUnit { get; set; }
        public Guid VesselGeographic2DDataSourceId { get; set; }
        public Guid VesselHeadingDataSourceId { get; set; }
        public Guid VesselLinearVelocityDataSourceId { get; set; }
        public Guid PlowGeographic2DDataSourceId { get; set; }
        public Guid PlowElevationDataSourceId { get; set; }
        public Guid WaterDepthDataSourceId { get; set; }
        public Guid TensionDataSourceId { get; set; }
        public Guid KpDataSourceId { get; set; }
        public Guid LeverArmDataSourceId { get; set; }
        /// <summary>
        /// Value equality over all fifteen instance properties, returning false for null and true
        /// at once for the same reference.
        /// </summary>
        public bool Equals(AradoConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Latency == other.Latency &&
                TowTensionUnit == other.TowTensionUnit &&
                    UmbilicalTensionUnit == other.UmbilicalTensionUnit &&
                        PlowSpeedUnit == other.PlowSpeedUnit &&
                            PlowDepthUnit == other.PlowDepthUnit &&
                                AsLaidTensionUnit == other.AsLaidTensionUnit &&
                                    VesselGeographic2DDataSourceId == other.VesselGeographic2DDataSourceId &&
                                        VesselHeadingDataSourceId == other.VesselHeadingDataSourceId &&
                                            VesselLinearVelocityDataSourceId == other.VesselLinearVelocityDataSourceId &&
               PlowGeographic2DDataSourceId == other.PlowGeographic2DDataSourceId &&
                   PlowElevationDataSourceId == other.PlowElevationDataSourceId &&
                       KpDataSourceId == other.KpDataSourceId &&
                           WaterDepthDataSourceId == other.WaterDepthDataSourceId &&
                               TensionDataSourceId == other.TensionDataSourceId &&
                                   LeverArmDataSourceId == other.LeverArmDataSourceId;
        }
    }
}
