/*
 * XML-serialization model for an ATTRIBUTES element. Its repeated POSITIONALFIXATTRIBUTE children
 * each carry an id, a name and a value, all kept as raw strings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
namespace ElleVo.IO.Eiva.Wp3.Models
{
    [XmlRoot(ElementName = "POSITIONALFIXATTRIBUTE")]
    public class POSITIONALFIXATTRIBUTE
    {
        [XmlElement(ElementName = "AttributeId")]
        public string AttributeId { get; set; }
        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }
        [XmlElement(ElementName = "PositionalFixValue")]
        public string PositionalFixValue { get; set; }
    }

    [XmlRoot(ElementName = "ATTRIBUTES")]
    public class ATTRIBUTES
    {
        /// <summary>
        /// XmlElement on a list binds every POSITIONALFIXATTRIBUTE child directly, without an extra
        /// wrapping element around the group.
        /// </summary>
        [XmlElement(ElementName = "POSITIONALFIXATTRIBUTE")]
        public List<POSITIONALFIXATTRIBUTE> POSITIONALFIXATTRIBUTE { get; set; }
    }
}
