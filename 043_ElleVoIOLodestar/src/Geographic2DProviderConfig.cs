/*
 * Holds the geographic 2D provider's settings: data source id, an accuracy override flag, the
 * standard deviation used for both latitude and longitude, and a latency subtracted from
 * timestamps. ToXElement and FromXElement round-trip these as child elements, and the explicit
 * conversion from XElement starts from defaults and overlays what the element holds.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.IO.Lodestar
{
    internal class Geographic2DProviderConfig : IEquatable<Geographic2DProviderConfig>
    {
        /// <summary>
        /// Public mutable bounds for latency and standard deviation; this class does not enforce
        /// them.
        /// </summary>
        public static TimeSpan MinLatancy = TimeSpan.Zero;
        public static TimeSpan MaxLatency = TimeSpan.FromSeconds(3);
        public static Length MinStdDev = Length.Empty;
        public static Length MaxStdDev = Length.FromMetres(100);
        /// <summary>
        /// Defaults: no data source, incoming accuracy kept, 3 m fallback deviation, no latency.
        /// </summary>
        public Geographic2DProviderConfig()
        {
            Geographic2DDataSourceId = Guid.Empty;
            OverrideAccuracy = false;
            PositionStdDev = Length.FromMetres(3);
            Latency = TimeSpan.Zero;
        }

        /// <summary>
        /// Field-by-field copy; passing null throws NullReferenceException.
        /// </summary>
        public Geographic2DProviderConfig(Geographic2DProviderConfig other)
        {
            Geographic2DDataSourceId = other.Geographic2DDataSourceId;
            OverrideAccuracy = other.OverrideAccuracy;
            PositionStdDev = other.PositionStdDev;
            Latency = other.Latency;
        }

        /// <summary>
        /// Yields null for a null element and also when parsing any child fails.
        /// </summary>
        public static explicit operator Geographic2DProviderConfig(XElement element)
        {
            if (element == null)
                return null;

            try
            {
                var cfg = new Geographic2DProviderConfig();
                cfg.FromXElement(element);
                return cfg;
            }
            catch
            {
                return null;
            }
        }

        public XElement ToXElement(XName name)
        {
            // The TimeSpan is written as an XML duration and the bool as "true" or "false", the
            // forms the nullable casts in FromXElement read back.
            return new XElement(name, new object[]
            {
                new XElement("Geographic2DDataSourceId", Geographic2DDataSourceId),
                new XElement("OverrideAccuracy", OverrideAccuracy),
                PositionStdDev.ToXElement("PositionStdDev"),
                new XElement("Latency", Latency)
            });
        }

        /// <summary>
        /// Absent children leave the current value in place; malformed Guid, bool or duration text
        /// throws FormatException from the XElement casts.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            Geographic2DDataSourceId = (Guid?)element.Element("Geographic2DDataSourceId") ?? Geographic2DDataSourceId;
            OverrideAccuracy = (bool?)element.Element("OverrideAccuracy") ?? OverrideAccuracy;
            PositionStdDev = (Length?)element.Element("PositionStdDev") ?? PositionStdDev;
            Latency = (TimeSpan?)element.Element("Latency") ?? Latency;
        }

        public Guid Geographic2DDataSourceId { get; set; }
        public bool OverrideAccuracy { get; set; }
        public Length PositionStdDev { get; set; }
        public TimeSpan Latency { get; set; }

        public bool Equals(Geographic2DProviderConfig other)
        {
            if (other == null)
                return false;

            // Same-instance shortcut by reference before comparing the four fields.
            if (this == other)
                return true;

            return Geographic2DDataSourceId.Equals(other.Geographic2DDataSourceId) &&
                   OverrideAccuracy == other.OverrideAccuracy &&
                   PositionStdDev.Equals(other.PositionStdDev) &&
                   Latency == other.Latency;
        }
    }
}
