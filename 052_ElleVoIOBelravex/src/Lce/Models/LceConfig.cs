/*
 * Configuration for the LCE decoder, which has no settings. Copies carry nothing, the XML form is
 * an empty element, reading XML changes nothing, and any two non-null instances compare equal.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.IO.Belravex.Lce.Models
{
    internal class LceConfig : IEquatable<LceConfig>
    {
        public LceConfig()
        {
        }

        public LceConfig(LceConfig other)
        {
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name);
        }

        public void FromXElement(XElement element)
        {
        }

        public bool Equals(LceConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            return true;
        }
    }
}
