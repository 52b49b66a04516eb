/*
 * Reads the product name and version attributes of an XML element, giving null for a missing
 * attribute. The explicit operator lets callers write (SystemInfo)element.
 */
using System.Xml.Linq;

namespace ElleVo.Acoustics.IO.Ranger2
{
    public class SystemInfo
    {
        public SystemInfo(XElement element)
        {
            ProductName = (string) element.Attribute("ProductName");
            ProductVersion = (string) element.Attribute("ProductVersion");
        }

        public string ProductName { get; set; }

        public string ProductVersion { get; set; }

        public static explicit operator SystemInfo(XElement element)
        {
            return new SystemInfo(element);
        }
    }
}
