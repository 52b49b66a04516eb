/*
 * XML model for one ellipse drawn around a static object, with a nested line style and a numeric
 * radius.
 */
using System.Xml.Serialization;
namespace ElleVo.IO.Eiva.Wp3.Models
{
    [XmlRoot(ElementName = "Ellipse")]
    public class Ellipse
    {
        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }
        [XmlElement(ElementName = "Visible")]
        public string Visible { get; set; }
        /// <summary>
        /// Binds to the LineStyle class, whose own inner LineStyle element carries the style value.
        /// </summary>
        [XmlElement(ElementName = "LineStyle")]
        public LineStyle LineStyle { get; set; }
        /// <summary>
        /// RADIUS is a double, so its element text must be an XML number, or deserialization fails.
        /// </summary>
        [XmlElement(ElementName = "RADIUS")]
        public double RADIUS { get; set; }
        [XmlElement(ElementName = "DrapeRadius")]
        public string DrapeRadius { get; set; }
        [XmlElement(ElementName = "ELLIPSE")]
        public string ELLIPSE { get; set; }
    }
}
