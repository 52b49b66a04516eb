/*
 * Holds the settings for Simrad 90 input: the geographic 2D CRS code, whether sentence time is
 * used, and a latency. A new instance starts from defaults, and FromXElement then overlays any
 * values found in XML, so loading means constructing first and reading second. ToXElement writes
 * the same child names that FromXElement reads back. Equality and hashing compare the three values
 * rather than references.
 */
using System;
using System.Xml.Linq;
using ElleVo.Geodetics;

namespace ElleVo.IO.Kongsberg.S90.Models
{
    internal class S90Config : IEquatable<S90Config>
    {
        /// <summary>
        /// Defaults are the CRS code of the current working geodesy, sentence time turned on, and
        /// zero latency.
        /// </summary>
        public S90Config()
        {
            Geographic2DCrsCode = Geodesy.Instance.Working.Geog2DCrsCode;
            UseSentenceTime = true;
            Latency = TimeSpan.Zero;
        }
        
        public S90Config(S90Config other)
        {
            Geographic2DCrsCode = other.Geographic2DCrsCode;
            UseSentenceTime = other.UseSentenceTime;
            Latency = other.Latency;
        } 
        
        /// <summary>
        /// The child names here must match the ones FromXElement looks up, or saved values are lost
        /// when read back.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("Geographic2DCrsCode", Geographic2DCrsCode),
                new XElement("UseSentenceTime", UseSentenceTime),
                new XElement("Latency", Latency)
            );
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            // A missing child casts to null and keeps the current value. For example, XML with
            // only Latency leaves the CRS code at the working default and UseSentenceTime true.
            Geographic2DCrsCode = (int?)element.Element("Geographic2DCrsCode") ?? Geographic2DCrsCode;
            UseSentenceTime = (bool?)element.Element("UseSentenceTime") ?? UseSentenceTime;
            Latency = (TimeSpan?) element.Element("Latency") ?? Latency;
            
        }
        
        public int Geographic2DCrsCode { get; set; }

        public bool UseSentenceTime { get; set; }
        
        public TimeSpan Latency { get; set; }

        public bool Equals(S90Config other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Geographic2DCrsCode == other.Geographic2DCrsCode && 
                   UseSentenceTime == other.UseSentenceTime &&
                   Latency.Equals(other.Latency);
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

            // The exact type check stops a derived instance from ever equalling a base instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((S90Config) obj);
        }

        public override int GetHashCode()
        {
            // The hash combines the same three values that Equals compares, so equal configs hash
            // alike.
            return HashCode.Combine(Geographic2DCrsCode, UseSentenceTime, Latency);
        }
    }
}
