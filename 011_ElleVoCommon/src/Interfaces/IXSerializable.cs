/*
 * Writes the object to an XElement with a given name and reads its state back from an XElement.
 */
using System.Xml.Linq;

namespace ElleVo.Common.Interfaces
{
    public interface IXSerializable
    {
        XElement ToXElement(XName name);
        void FromXElement(XElement element);
    }
}
