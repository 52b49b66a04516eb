/*
 * Holds the pipelay input settings: the copy constructor clones them, ToXElement and FromXElement
 * persist them as one child element per property, and Equals and GetHashCode compare all three
 * values, so an edited copy can be told apart from the original.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.IO.PipelayInput
{
    /// <summary>
    /// Settings of the pipelay input: the sentence layout version, whether the message time or
    /// the arrival time stamps the observations, and the latency applied otherwise.
    /// </summary>
    public class PipelayInputConfig : IEquatable<PipelayInputConfig>
    {
        public PipelayInputConfig()
        {
            Version = PipelayInputConfigVersion.Version1_1;
            UseMessageTime = false;
            Latency = TimeSpan.Zero;
        }

        public PipelayInputConfig(PipelayInputConfig other)
        {
            Version = other.Version;
            UseMessageTime = other.UseMessageTime;
            Latency = other.Latency;
        }

        public PipelayInputConfigVersion Version { get; set; }

        public bool UseMessageTime { get; set; }

        public TimeSpan Latency { get; set; }

        public XElement ToXElement(XName name)
        {
            // LINQ to XML writes the enum by name, e.g. Version1_1, the bool as true or false and
            // the TimeSpan as an XML duration, e.g. PT0.5S for half a second.
            return new XElement(name,
                new XElement("Version", Version),
                new XElement("UseMessageTime", UseMessageTime),
                new XElement("Latency", Latency));
        }

        /// <summary>
        /// A missing element or child keeps the current value.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // A missing element gives null text, so TryParse fails and Version is kept.
            if (Enum.TryParse((string)element.Element("Version"), out PipelayInputConfigVersion version))
            {
                Version = version;
            }
            // A missing child casts to null and keeps the current value; text that is not a valid
            // bool or duration throws FormatException.
            UseMessageTime = (bool?)element.Element("UseMessageTime") ?? UseMessageTime;
            Latency = (TimeSpan?)element.Element("Latency") ?? Latency;
        }

        public bool Equals(PipelayInputConfig other)
        {
            return other != null
                   && Version == other.Version
                   && UseMessageTime == other.UseMessageTime
                   && Latency == other.Latency;
        }

        public override bool Equals(object obj) => Equals(obj as PipelayInputConfig);

        public override int GetHashCode() => ((int)Version * 397) ^ UseMessageTime.GetHashCode() ^ Latency.GetHashCode();
    }
}
