/*
 * Abstract base for data providers: XML save and load plus Initialize and Cleanup lifecycle hooks.
 */
using System.Xml.Linq;

namespace ElleVo.IO.Lodestar
{
    public abstract class OutputDataProvider
    {
        public abstract XElement ToXElement(XName name);
        public abstract void FromXElement(XElement element);
        public abstract void Initialize();
        public abstract void Cleanup();
    }
}
