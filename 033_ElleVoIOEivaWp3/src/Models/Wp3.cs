/*
 * Root XML model of a WP3 file: container identity and revision, the Waypoint element with its
 * static objects, and a VERSION value.
 */
using System.Xml.Serialization;
namespace ElleVo.IO.Eiva.Wp3.Models
{
    [XmlRoot(ElementName = "wp3")]
    public class Wp3
    {
        [XmlElement(ElementName = "ContainerGuid")]
        public string ContainerGuid { get; set; }
        [XmlElement(ElementName = "ContainerRev")]
        public string ContainerRev { get; set; }
        [XmlElement(ElementName = "Waypoint")]
        public Waypoint Waypoint { get; set; }
        /// <summary>
        /// Read from an attribute on the root rather than from a child element.
        /// </summary>
        [XmlAttribute(AttributeName = "VERSION")]
        public string VERSION { get; set; }
    }

}
