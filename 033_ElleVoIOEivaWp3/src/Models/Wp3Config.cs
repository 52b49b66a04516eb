/*
 * Device settings holding the selected waypoint file path, with XML save and load and a value
 * equality used to detect edits.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.IO.Eiva.Wp3.Models
{
    internal class Wp3Config : IEquatable<Wp3Config>
    {
        public Wp3Config()
        {
            Wp3FileName = string.Empty;
        }

        /// <summary>
        /// Copies the path so a dialog can edit a separate instance.
        /// </summary>
        public Wp3Config(Wp3Config other)
        {
            Wp3FileName = other.Wp3FileName;
        }

        public string Wp3FileName { get; set; } = string.Empty;

        public XElement ToXElement(XName name)
        {
            var root = new XElement(name,
                new XElement("Wp3FileName", Wp3FileName));
            return root;
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // A missing element keeps the current path instead of clearing it, and a null element
            // returns early.
            Wp3FileName = (string)element.Element("Wp3FileName") ?? Wp3FileName;
        }

        public bool Equals(Wp3Config other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            // Ordinal, case-sensitive comparison, so paths that differ only by letter case count
            // as different.
            return Wp3FileName.Equals(other.Wp3FileName);
        }
    }
}
