using System.Xml.Linq;
using ElleVo.Common.Interfaces;

namespace ElleVo.Waypoints
{
    /// <summary>
    /// Name of a group and the file names of its 2D and 3D visuals.
    /// </summary>
    public class VisualGroup : IXSerializable
    {
        public string Name { get; set; }
        public string Visual2DFilename { get; set; }
        public string Visual3DFilename { get; set; }

        /// <summary>
        /// The output wraps a VisualGroup element inside the named element; FromXElement reads
        /// Name, Visual2D and Visual3D from that nested element, or from the given element itself.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("VisualGroup", Name == null ? null : new XAttribute("Name", Name),
                    new XElement("Visual2D", Visual2DFilename),
                    new XElement("Visual3D", Visual3DFilename)));
        }

        public void FromXElement(XElement element)
        {
            element = element.Element("VisualGroup") ?? element;
            Name = (string) element.Attribute("Name");
            // A missing visual element reads as an empty string; a missing Name attribute stays
            // null.
            Visual2DFilename = (string) element.Element("Visual2D") ?? string.Empty;
            Visual3DFilename = (string) element.Element("Visual3D") ?? string.Empty;
        }
    }
}
