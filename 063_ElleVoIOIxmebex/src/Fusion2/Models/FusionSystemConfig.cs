/*
 * Holds the three settings for a Fusion link: STX/ETX framing, whether to use message timestamps
 * or arrival time, and the latency subtracted from arrival time. The defaults are no framing,
 * message time, and zero latency. The class can be copied, written to and read from XML, and
 * compared by value.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.IO.Ixmebex.Fusion2.Models
{
    class FusionSystemConfig : IEquatable<FusionSystemConfig>
    {
        public FusionSystemConfig()
        {
            UseStxEtxEncoding = false;
            UseMessageTime = true;
            MessageLatency = TimeSpan.FromSeconds(0);
        }

        /// <summary>
        /// other must not be null, because its properties are read directly.
        /// </summary>
        public FusionSystemConfig(FusionSystemConfig other)
        {
            UseStxEtxEncoding = other.UseStxEtxEncoding;
            UseMessageTime = other.UseMessageTime;
            MessageLatency = other.MessageLatency;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("UseStxEtxEncoding", UseStxEtxEncoding),
                new XElement("UseMessageTime", UseMessageTime),
                new XElement("MessageLatency", MessageLatency));
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // The nullable casts yield null for missing elements, so any setting that is absent
            // keeps its current value.
            UseStxEtxEncoding = (bool?) element.Element("UseStxEtxEncoding") ?? UseStxEtxEncoding;
            UseMessageTime = (bool?) element.Element("UseMessageTime") ?? UseMessageTime;
            MessageLatency = (TimeSpan?) element.Element("MessageLatency") ?? MessageLatency;
        }

        /// <summary>
        /// A missing element gives null. If reading fails, for example on a value that is not a
        /// valid bool, the exception is swallowed and null is returned, so the caller can keep its
        /// previous config.
        /// </summary>
        public static explicit operator FusionSystemConfig(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            try
            {
                var config = new FusionSystemConfig();
                config.FromXElement(element);

                return config;
            }
            catch
            {
                // ignored
            }

            return null;
        }

        public bool UseStxEtxEncoding { get; set; }

        public bool UseMessageTime { get; set; }

        public TimeSpan MessageLatency { get; set; }

        #region IEquatable

        /// <summary>
        /// Two configs are equal when all three settings match.
        /// </summary>
        public bool Equals(FusionSystemConfig other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return UseStxEtxEncoding == other.UseStxEtxEncoding && 
                   UseMessageTime == other.UseMessageTime && 
                   MessageLatency.Equals(other.MessageLatency);
        }

        #endregion
    }
}
