/*
 * XML model for the Waypoint element, holding its repeated STATICOBJECT entries as a list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
namespace ElleVo.IO.Eiva.Wp3.Models
{
    [XmlRoot(ElementName = "Waypoint")]
    public class Waypoint
    {
        [XmlElement(ElementName = "STATICOBJECT")]
        public List<STATICOBJECT> STATICOBJECT { get; set; }
    }
}
