/*
 * Keeps two current-speed limits, starting at 2 and 4 knots, which can be copied from another
 * instance, written to and read from XML, and compared by value. Equals and GetHashCode both use
 * only the two speeds, so instances that are equal by value hash alike.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;

namespace ElleVo.AdcpProfiler.Models
{
    /// <summary>
    /// Current speeds at which a bin is shown as a warning (WarningVelocity) or an error
    /// (MaxVelocity); MaxVelocity also tops the speed charts.
    /// </summary>
    internal class WarningLimits : IEquatable<WarningLimits>
    {
        public WarningLimits()
        {
            WarningVelocity = Speed.FromKnots(2);
            MaxVelocity = Speed.FromKnots(4);
        }

        public WarningLimits(WarningLimits other) : this()
        {
            // The defaults set by this() are overwritten here, so other must not be null or
            // UpdateFrom throws.
            UpdateFrom(other);
        }

        public Speed WarningVelocity { get; set; }

        public Speed MaxVelocity { get; set; }

        public void UpdateFrom(WarningLimits other)
        {
            WarningVelocity = other.WarningVelocity;
            MaxVelocity = other.MaxVelocity;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                WarningVelocity.ToXElement("WarningVelocity"),
                MaxVelocity.ToXElement("MaxVelocity"));
        }

        /// <summary>
        /// A missing element or child keeps the value already held.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }
            WarningVelocity = new Speed(element.Element("WarningVelocity"), WarningVelocity);
            MaxVelocity = new Speed(element.Element("MaxVelocity"), MaxVelocity);
        }

        public bool Equals(WarningLimits other)
        {
            // A null other gives false rather than an exception.
            return other != null && WarningVelocity.Equals(other.WarningVelocity) && MaxVelocity.Equals(other.MaxVelocity);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as WarningLimits);
        }

        public override int GetHashCode()
        {
            // Multiplying one hash by 397 before the XOR usually gives swapped values, such as 2
            // and 4 knots against 4 and 2, different hashes.
            return (WarningVelocity.GetHashCode() * 397) ^ MaxVelocity.GetHashCode();
        }
    }
}
