/*
 * Holds the settings of one inclination monitor, with defaults, a copy constructor, value equality
 * and a round trip to and from an XML element. ToXElement writes one child per property, and
 * FromXElement reads the same child names back, overwriting only the properties whose child is
 * present, so the two must be changed together. Create(XElement) starts from the defaults and
 * overlays whatever the element supplies, so partial XML still loads with defaults for the missing
 * parts.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ElleVo.QcWidgets.Models
{
    /// <summary>
    /// Inclination monitor configuration.
    /// </summary>
    /// <remarks>
    /// Inclination - tilt direction magnitude, platform rotation.
    /// </remarks>
    internal class InclinationMonitorConfig : IEquatable<InclinationMonitorConfig>
    {
        /// <summary>
        /// These are the limits for HistoryDuration, 1 second and 1 hour; the property setter
        /// itself does not enforce them.
        /// </summary>
        public static TimeSpan MinimumHistoryDuration { get; } = TimeSpan.FromSeconds(1);

        public static TimeSpan MaximumHistoryDuration { get; } = TimeSpan.FromHours(1);

        /// <summary>
        /// Each tuple pairs a ChartDisplayType value with a short label and a longer description
        /// text, in the order they are yielded.
        /// </summary>
        public static IEnumerable<Tuple<ChartDisplayType, string, string>> ChartDisplayTypeOptions
        {
            get
            {
                yield return Tuple.Create(ChartDisplayType.Tilt, "Tilt", "Polar chart shows tilt");
                yield return Tuple.Create(ChartDisplayType.Level, "Level", "Polar chart shows tilt");
            }
        }

        /// <summary>
        /// A null element yields a config with all defaults rather than an error.
        /// </summary>
        public static InclinationMonitorConfig Create(XElement element)
        {
            var config = new InclinationMonitorConfig();
            if (element != null)
            {
                config.FromXElement(element);
            }
            return config;
        }

        /// <summary>
        /// Defaults: an accepted pitch/roll range of −10° to +10°, two minutes of history, the tilt
        /// chart, no rotation, and empty source ids and target heading.
        /// </summary>
        public InclinationMonitorConfig()
        {
            Name = "Inclination Monitor";
            PitchRollDataSourceId = Guid.Empty;
            HistoryDuration = TimeSpan.FromMinutes(2);
            ChartDisplayType = ChartDisplayType.Tilt;
            RotatePitchRoll = false;
            ReferenceHeadingDataSourceId = Guid.Empty;
            TargetHeading = Angle.Empty;
            MinimumAcceptedValue = Angle.FromDegrees(-10);
            MaximumAcceptedValue = Angle.FromDegrees(10);
        }

        /// <summary>
        /// A null argument throws NullReferenceException. Every property is a string or a value
        /// type (Angle must be one to appear as Angle?), so the copy shares no mutable state with
        /// the source.
        /// </summary>
        public InclinationMonitorConfig(InclinationMonitorConfig other)
        {
            Name = other.Name;
            PitchRollDataSourceId = other.PitchRollDataSourceId;
            HistoryDuration = other.HistoryDuration;
            ChartDisplayType = other.ChartDisplayType;
            RotatePitchRoll = other.RotatePitchRoll;
            ReferenceHeadingDataSourceId = other.ReferenceHeadingDataSourceId;
            TargetHeading = other.TargetHeading;
            MinimumAcceptedValue = other.MinimumAcceptedValue;
            MaximumAcceptedValue = other.MaximumAcceptedValue;
        }

        /// <summary>
        /// LINQ to XML formats the Guid, TimeSpan and bool contents so that the matching casts in
        /// FromXElement can parse them back; the three angles use Angle's own ToXElement.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Name", Name),
                new XElement("PitchRollDataSourceId", PitchRollDataSourceId),
                new XElement("HistoryDuration", HistoryDuration),
                new XElement("ChartDisplayType", ChartDisplayType),
                new XElement("RotatePitchRoll", RotatePitchRoll),
                new XElement("ReferenceHeadingDataSourceId", ReferenceHeadingDataSourceId),
                TargetHeading.ToXElement("TargetHeading"),
                MinimumAcceptedValue.ToXElement("MinimumAcceptedValue"),
                MaximumAcceptedValue.ToXElement("MaximumAcceptedValue"));
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // Each cast yields null when the child is missing, and ?? then keeps the current
            // value. A child that is present but malformed makes the cast throw instead of falling
            // back, and the properties above it are already overwritten by then.
            Name = (string)element.Element("Name") ?? Name;
            PitchRollDataSourceId = (Guid?)element.Element("PitchRollDataSourceId") ?? PitchRollDataSourceId;
            HistoryDuration = (TimeSpan?)element.Element("HistoryDuration") ?? HistoryDuration;
            // ChartDisplayType goes through GetElementValue instead of a nullable cast, with the
            // current value passed as the fallback.
            ChartDisplayType = element.GetElementValue<ChartDisplayType>("ChartDisplayType", ChartDisplayType);
            RotatePitchRoll = (bool?)element.Element("RotatePitchRoll") ?? RotatePitchRoll;
            ReferenceHeadingDataSourceId = (Guid?)element.Element("ReferenceHeadingDataSourceId") ?? ReferenceHeadingDataSourceId;
            TargetHeading = (Angle?)element.Element("TargetHeading") ?? TargetHeading;
            MinimumAcceptedValue = (Angle?)element.Element("MinimumAcceptedValue") ?? MinimumAcceptedValue;
            MaximumAcceptedValue = (Angle?)element.Element("MaximumAcceptedValue") ?? MaximumAcceptedValue;
        }

        public string Name { get; set; }

        public Guid PitchRollDataSourceId { get; set; }

        public bool RotatePitchRoll { get; set; }

        public Guid ReferenceHeadingDataSourceId { get; set; }

        public Angle TargetHeading { get; set; }

        public TimeSpan HistoryDuration { get; set; }

        public ChartDisplayType ChartDisplayType { get; set; }

        public Angle MinimumAcceptedValue { get; set; }

        public Angle MaximumAcceptedValue { get; set; }

        /// <summary>
        /// Is data source equal with another.
        /// </summary>
        public bool Equals(InclinationMonitorConfig other)
        {
            // Null is never equal; the same instance always is.
            if (other == null)
            {
                return false;
            }

            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }

            // Compares all nine properties. Name uses ordinal string equality, and the rest use
            // their types' == operators.
            return (Name == other.Name) &&
                (PitchRollDataSourceId == other.PitchRollDataSourceId) &&
                (HistoryDuration == other.HistoryDuration) &&
                (ChartDisplayType == other.ChartDisplayType) &&
                (RotatePitchRoll == other.RotatePitchRoll) &&
                (ReferenceHeadingDataSourceId == other.ReferenceHeadingDataSourceId) &&
                (TargetHeading == other.TargetHeading) &&
                (MinimumAcceptedValue == other.MinimumAcceptedValue) &&
                (MaximumAcceptedValue == other.MaximumAcceptedValue);
        }
    }
}
