/*
 * Holds the settings for decoding Binary 11 messages: a fixed latency, whether to take latency
 * from the message time instead, and a geographic CRS code. It can copy itself, compare itself
 * field by field with another instance, and round-trip through XML. When reading XML, any element
 * that is missing leaves the current value in place.
 */
using System;
using System.Xml.Linq;
using Caliburn.Micro;

namespace ElleVo.IO.Kongsberg.Seapath.Models
{
    class Binary11Config : PropertyChangedBase, IEquatable<Binary11Config>
    {
        public int GeographicCrsCode { get; set; } = Geodetics.GeodeticConstants.WGS84Geo2DCrsCode;

        public Binary11Config()
        {
        }

        public Binary11Config(Binary11Config other)
        {
            Latency = other.Latency;
            UseSentenceTime = other.UseSentenceTime;
            GeographicCrsCode = other.GeographicCrsCode;
        }

        public TimeSpan Latency { get; set; }

        public bool UseSentenceTime { get; set; }

        public XElement ToXElement(XName name)
        {
            return new XElement(name, new XAttribute("Version", "1.0"), new XElement("UseSentenceTime", UseSentenceTime), new XElement("Latency", Latency), new XElement("GeographicCrsCode", GeographicCrsCode));
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            UseSentenceTime = (bool?)element.Element("UseSentenceTime") ?? UseSentenceTime;
            Latency = (TimeSpan?)element.Element("Latency") ?? Latency;
            // If GeographicCrsCode is absent, the value is read from an element named
            // GeographicCrsId, so XML using that name still loads. If neither element exists, the
            // current code is kept.
            GeographicCrsCode = (int?)element.Element("GeographicCrsCode") ?? (int?)element.Element("GeographicCrsId") ?? GeographicCrsCode;
        }
        public bool Equals(Binary11Config other)
        {
            if (other == null)
            {
                return false;
            }

            if (this == other)
            {
                return true;
            }

            return Latency.Equals(other.Latency) &&
                   UseSentenceTime == other.UseSentenceTime &&
                   GeographicCrsCode == other.GeographicCrsCode;
        }
    }
}
