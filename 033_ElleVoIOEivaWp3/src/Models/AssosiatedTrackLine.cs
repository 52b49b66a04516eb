/*
 * XML model for the style of a track line, made of five child elements. All are read as strings,
 * so Color and Width stay unconverted text.
 */
using System.Xml.Serialization;
namespace ElleVo.IO.Eiva.Wp3.Models
{
    [XmlRoot(ElementName = "AssosiatedTrackLine")]
    public class AssosiatedTrackLine
    {
        /// <summary>
        /// XmlSerializer matches element names exactly, so this spelling must stay as the file
        /// writes it.
        /// </summary>
        [XmlElement(ElementName = "ShowCatagory")]
        public string ShowCatagory { get; set; }
        [XmlElement(ElementName = "LineStyle")]
        public string LineStyle { get; set; }
        [XmlElement(ElementName = "Color")]
        public string Color { get; set; }
        [XmlElement(ElementName = "Width")]
        public string Width { get; set; }
        [XmlElement(ElementName = "StyleCode")]
        public string StyleCode { get; set; }
    }

}
