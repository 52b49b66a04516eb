using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElleVo.Common;

namespace ElleVo.IO.Telvalor.Hypermag.Models
{
    /// <summary>
    /// Configuration for the HyperMag Hardware
    /// </summary>
    internal class HypermagConfig : IEquatable<HypermagConfig>
    {
        /// <summary>
        /// Minimum value which can be set for the Latency parameter
        /// </summary>
        public static TimeSpan MinimumLatency = TimeSpan.FromSeconds(0);

        /// <summary>
        /// Maximum value which can be set for the Latency parameter
        /// </summary>
        public static TimeSpan MaximumLatency = TimeSpan.FromSeconds(3);

        public List<int> ActiveSensors { get; set; } = new List<int>();

        /// <summary>
        /// Creates a default HMS Config
        /// </summary>
        public HypermagConfig()
        {
            UseMessageTime = true;
            NumSensors = 4;
            Latency = TimeSpan.Zero;
        }

        /// <summary>
        /// Copies a new HmsConfig from an existing one
        /// </summary>
        /// <param name="other">Configuration to copy</param>
        public HypermagConfig(HypermagConfig other)
        {
            // Passing a null other throws here.
            UseMessageTime = other.UseMessageTime;
            NumSensors = other.NumSensors;
            Latency = other.Latency;
            if (other.ActiveSensors != null)
            {
                ActiveSensors = new List<int>(other.ActiveSensors);
            }
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("UseMessageTime", UseMessageTime),
                new XElement("NumSensors", NumSensors),
                new XElement("Latency", Latency));
        }
        public void FromXElement(XElement element)
        {
            // A null element leaves every setting as it is.
            if (element == null)
            {
                return;
            }

            // A missing child element casts to null, so that setting keeps its current value. Text
            // that does not parse throws a FormatException.
            UseMessageTime = (bool?)element.Element("UseMessageTime") ?? UseMessageTime;
            NumSensors = (int?)element.Element("NumSensors") ?? NumSensors;
            // Latency is read as an xs:duration, the same form ToXElement writes, so saved values
            // load back unchanged.
            Latency = (TimeSpan?)element.Element("Latency") ?? Latency;
        }

        /// <summary>
        /// Whether to use the hardware message timestamp or the processing timestamp
        /// </summary>
        public bool UseMessageTime { get; set; }

        /// <summary>
        /// Number of sensors to read tracker data from.
        /// </summary>
        public int NumSensors { get; set; }

        /// <summary>
        /// How long to delay data in order to build "snapshot" frames of data across all sensors simultaneously
        /// </summary>
        public TimeSpan Latency { get; set; }

        public bool Equals(HypermagConfig other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return UseMessageTime == other.UseMessageTime && NumSensors == other.NumSensors && Latency.Equals(other.Latency);
        }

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

            // An exact type match is required, so a subclass instance never equals a base
            // instance.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return Equals((HypermagConfig) obj);
        }

        /// <summary>
        /// The hash uses the same three properties as Equals. They are settable, so the hash
        /// changes if an instance is changed while it is held in a hashed collection.
        /// </summary>
        public override int GetHashCode()
        {
            // Multiplying can wrap, and unchecked allows that. Default settings give 1*397 ^ 4 =
            // 393, then 393*397 ^ 0 = 156021.
            unchecked
            {
                var hashCode = UseMessageTime.GetHashCode();
                hashCode = (hashCode * 397) ^ NumSensors;
                hashCode = (hashCode * 397) ^ Latency.GetHashCode();

                return hashCode;
            }
        }
    }
}
