using System.Xml.Linq;

namespace ElleVo.Common.Interfaces
{
    /// <summary>
    /// An item that writes itself to XML under the element name the caller picks; it is read back
    /// through its own constructor.
    /// </summary>
    public interface IReadWrite
    {
        XElement ToXElement(XName name);
    }
}
