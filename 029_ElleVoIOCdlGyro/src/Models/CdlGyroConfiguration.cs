/*
 * Base configuration: ToXElement writes only a Version attribute under the given name, while
 * FromXElement and the copy constructor copy nothing.
 */
using System.Xml.Linq;

namespace ElleVo.IO.CdlGyro.Models
{
    public class CdlGyroConfiguration
    {
        public CdlGyroConfiguration()
        {
        }

        public CdlGyroConfiguration(CdlGyroConfiguration other)
        {

        }

        public virtual XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Version", "1.0"));
        }


        public virtual void FromXElement(XElement element)
        {
        }
    }
}
