/*
 * XML model whose single ATTRIBUTES child holds the list of positional-fix attributes.
 */
using System.Xml.Serialization;
namespace ElleVo.IO.Eiva.Wp3.Models
{
    [XmlRoot(ElementName = "ATTRIBUTESHANDLER")]
    public class ATTRIBUTESHANDLER
    {
        [XmlElement(ElementName = "ATTRIBUTES")]
        public ATTRIBUTES ATTRIBUTES { get; set; }
    }
}
