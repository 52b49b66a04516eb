/*
 * XML model for a line style, with every value kept as a string.
 */
using System.Xml.Serialization;
namespace ElleVo.IO.Eiva.Wp3.Models
{
    [XmlRoot(ElementName = "LineStyle")]
    public class LineStyle
    {
        [XmlElement(ElementName = "ShowCatagory")]
        public string ShowCatagory { get; set; }
        /// <summary>
        /// C# forbids a member named like its enclosing type, so the property is LineStyleValue
        /// while the element name stays LineStyle.
        /// </summary>
        [XmlElement(ElementName = "LineStyle")]
        public string LineStyleValue { get; set; }
        [XmlElement(ElementName = "Color")]
        public string Color { get; set; }
        [XmlElement(ElementName = "Width")]
        public string Width { get; set; }
        [XmlElement(ElementName = "StyleCode")]
        public string StyleCode { get; set; }
    }
}
