/*
 * Holds the elevation provider's settings: which data source to use, whether to replace incoming
 * accuracy, the replacement standard deviation and a latency subtracted from timestamps. These
 * round-trip through ToXElement and FromXElement as child elements. The explicit conversion from
 * XElement builds a default instance and then overlays whatever children the element holds.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.IO.Lodestar
{
    internal class ElevationProviderConfig : IEquatable<ElevationProviderConfig>
    {
        /// <summary>
        /// Public static bounds for latency and standard deviation; nothing in this class clamps
        /// values to them.
        /// </summary>
        public static TimeSpan MinLatancy = TimeSpan.Zero;
        public static TimeSpan MaxLatency = TimeSpan.FromSeconds(3);
        public static Length MinStdDev = Length.Empty;
        public static Length MaxStdDev = Length.FromMetres(100);
        /// <summary>
        /// Defaults: no data source, incoming accuracy kept, 3 m fallback deviation, zero latency.
        /// </summary>
        public ElevationProviderConfig()
        {
            ElevationDataSourceId = Guid.Empty;
            OverrideAccuracy = false;
            ElevationStdDev = Length.FromMetres(3);
            Latency = TimeSpan.Zero;
        }

        /// <summary>
        /// Copies every field; a null argument throws NullReferenceException.
        /// </summary>
        public ElevationProviderConfig(ElevationProviderConfig other)
        {
            ElevationDataSourceId = other.ElevationDataSourceId;
            OverrideAccuracy = other.OverrideAccuracy;
            ElevationStdDev = other.ElevationStdDev;
            Latency = other.Latency;
        }

        /// <summary>
        /// Returns null both for a null element and when reading any child throws, so callers
        /// cannot tell the two apart.
        /// </summary>
        public static explicit operator ElevationProviderConfig(XElement element)
        {
            if (element == null)
                return null;

            try
            {
                var cfg = new ElevationProviderConfig();
                cfg.FromXElement(element);
                return cfg;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// XElement writes the TimeSpan in XML duration form, so a 0.5 s latency becomes "PT0.5S",
        /// and the bool as "true" or "false".
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name, new object[]
            {
                new XElement("ElevationDataSourceId", ElevationDataSourceId),
                new XElement("OverrideAccuracy", OverrideAccuracy),
                ElevationStdDev.ToXElement("ElevationStdDev"),
                new XElement("Latency", Latency)
            });
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // Each missing child keeps the current value, so a partial element updates only the
            // fields it names.
            ElevationDataSourceId = (Guid?)element.Element("ElevationDataSourceId") ?? ElevationDataSourceId;
            OverrideAccuracy = (bool?)element.Element("OverrideAccuracy") ?? OverrideAccuracy;
            ElevationStdDev = (Length?)element.Element("ElevationStdDev") ?? ElevationStdDev;
            Latency = (TimeSpan?)element.Element("Latency") ?? Latency;
        }

        public Guid ElevationDataSourceId { get; set; }
        public bool OverrideAccuracy { get; set; }
        public Length ElevationStdDev { get; set; }
        public TimeSpan Latency { get; set; }

        public bool Equals(ElevationProviderConfig other)
        {
            if (other == null)
                return false;

            // No == operator is defined here, so this is a reference check that short-cuts the
            // same instance.
            if (this == other)
                return true;

            return ElevationDataSourceId.Equals(other.ElevationDataSourceId) &&
                   OverrideAccuracy == other.OverrideAccuracy &&
                   ElevationStdDev.Equals(other.ElevationStdDev) &&
                   Latency == other.Latency;
        }
    }
}
