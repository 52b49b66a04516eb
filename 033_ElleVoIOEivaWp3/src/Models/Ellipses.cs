/*
 * XML model that collects the Ellipse child elements of a static object into a list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
namespace ElleVo.IO.Eiva.Wp3.Models
{

    [XmlRoot(ElementName = "Ellipses")]
    public class Ellipses
    {
        [XmlElement(ElementName = "Ellipse")]
        public List<Ellipse> Ellipse { get; set; }
    }
}
