/*
 * Holds the Symmetricom XLI output settings, a bay id and an update interval, with defaults of
 * "B1" and one second. It copies them between instances, round-trips them through XML and compares
 * them by value.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.IO.Gnss.SymmetricomXli
{
    internal class SymmetricomXliOutputConfig : IEquatable<SymmetricomXliOutputConfig>
    {
        public string BayId { get; set; } = "B1";
        public TimeSpan UpdateInterval { get; set; } = TimeSpan.FromSeconds(1);

        public SymmetricomXliOutputConfig()
        {
        }

        public SymmetricomXliOutputConfig(SymmetricomXliOutputConfig other) => UpdateFrom(other);

        public void UpdateFrom(SymmetricomXliOutputConfig other)
        {
            BayId          = other.BayId;
            UpdateInterval = other.UpdateInterval;
        }

        /// <summary>
        /// A missing BayId or UpdateInterval child leaves the current value unchanged, because the
        /// explicit XElement casts yield null for a missing element. The interval is read in the
        /// XML duration form that ToXElement writes, such as PT1S for one second.
        /// </summary>
        public void FromXElement(XElement element)
        {
            BayId = (string) element.Element("BayId") ?? BayId;
            UpdateInterval = (TimeSpan?) element.Element("UpdateInterval") ?? UpdateInterval;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                                new XElement("BayId", BayId),
                                new XElement("UpdateInterval", UpdateInterval));
        }

        /// <summary>
        /// Two configs are equal when both the bay id and the interval match; a null argument is
        /// never equal.
        /// </summary>
        public bool Equals(SymmetricomXliOutputConfig other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (BayId != other.BayId)
            {
                return false;
            }
            if (UpdateInterval != other.UpdateInterval)
            {
                return false;
            }
            return true;
        }
    }
}
