/*
 * Holds the settings for one USBL output: a format, a code string, two data-source ids and an
 * optional standard-deviation override length. The copy constructor duplicates every property.
 * Value equality and the matching hash compare all six properties. ToXElement writes them as child
 * elements under a versioned element. FromXElement reads them back, keeping the current value
 * wherever a child element is absent.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;

#nullable enable

namespace ElleVo.IO.Usbl.Models
{
    public class UsblOutputConfig : IEquatable<UsblOutputConfig>, IXSerializable
    {
        public OutputFormat OutputFormat { get; set; }
        public string OutputCode { get; set; } = "B01";
        public Guid OutputGeographic2DDataSourceId { get; set; } = Guid.Empty;
        public Guid OutputElevationDataSourceId { get; set; } = Guid.Empty;

        public bool OverrideOutputSd { get; set; } = false;
        /// <summary>
        /// Stored separately from OverrideOutputSd, so it is serialized and compared even while the
        /// flag is false.
        /// </summary>
        public Length OutputSdOverrideValue { get; set; } = Length.FromMetres(2);

        public UsblOutputConfig() { }

        /// <summary>
        /// Dereferences other at once, so a null argument throws; every copied property is a value
        /// type or an immutable string.
        /// </summary>
        public UsblOutputConfig(UsblOutputConfig other)
        {
            OutputFormat = other.OutputFormat;
            OutputCode = other.OutputCode;
            OutputGeographic2DDataSourceId = other.OutputGeographic2DDataSourceId;
            OutputElevationDataSourceId = other.OutputElevationDataSourceId;
            OverrideOutputSd = other.OverrideOutputSd;
            OutputSdOverrideValue = other.OutputSdOverrideValue;
        }

        public bool Equals(UsblOutputConfig other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return OutputFormat == other.OutputFormat
                   && string.Equals(OutputCode, other.OutputCode)
                   && OutputGeographic2DDataSourceId.Equals(other.OutputGeographic2DDataSourceId)
                   && OutputElevationDataSourceId.Equals(other.OutputElevationDataSourceId)
                   && OverrideOutputSd == other.OverrideOutputSd
                   && OutputSdOverrideValue.Equals(other.OutputSdOverrideValue);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Because of the exact type check, a subclass instance never equals a base instance,
            // even when every property matches.
            if (obj.GetType() != GetType()) return false;
            return Equals((UsblOutputConfig) obj);
        }

        /// <summary>
        /// Mixes the same six properties as Equals, so equal configs hash alike; unchecked lets the
        /// repeated multiply by 397 wrap on overflow. The properties are mutable, so the hash
        /// changes if one is edited after use as a key.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked {
                var hashCode = (int) OutputFormat;
                // The null guard is needed because the setter accepts null.
                hashCode = (hashCode*397) ^ (OutputCode != null ? OutputCode.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ OutputGeographic2DDataSourceId.GetHashCode();
                hashCode = (hashCode*397) ^ OutputElevationDataSourceId.GetHashCode();
                hashCode = (hashCode*397) ^ OverrideOutputSd.GetHashCode();
                hashCode = (hashCode*397) ^ OutputSdOverrideValue.GetHashCode();
                return hashCode;
            }
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Version", 2.0),
                new XElement("OutputFormat", OutputFormat),
                new XElement("OutputCode", OutputCode),
                new XElement("OutputGeographic2DDataSourceId", OutputGeographic2DDataSourceId),
                new XElement("OutputElevationDataSourceId", OutputElevationDataSourceId),
                new XElement("OverrideOutputSd", OverrideOutputSd),
                OutputSdOverrideValue.ToXElement("OutputSdOverrideValue"));
        }

        public void FromXElement(XElement element)
        {
            // A null element leaves the instance unchanged.
            if (element == null) {
                return;
            }

            // Unlike the others, the format goes through an extension helper with SSBRadiansLatLon
            // supplied instead of the current value.
            OutputFormat = element.GetElementValue("OutputFormat", OutputFormat.SSBRadiansLatLon);
            // The nullable casts yield null for a missing element, so ?? keeps the current value;
            // malformed Guid or bool text throws FormatException.
            OutputCode = (string)element.Element("OutputCode") ?? OutputCode;
            OutputGeographic2DDataSourceId = (Guid?)element.Element("OutputGeographic2DDataSourceId") ?? OutputGeographic2DDataSourceId;
            OutputElevationDataSourceId = (Guid?) element.Element("OutputElevationDataSourceId") ?? OutputElevationDataSourceId;
            OverrideOutputSd = (bool?)element.Element("OverrideOutputSd") ?? OverrideOutputSd;
            OutputSdOverrideValue = new Length(element.Element("OutputSdOverrideValue"), OutputSdOverrideValue);
        }
    }
}
