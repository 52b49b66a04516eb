/*
 * Declares the contract for objects that save to and load from XML elements, with load and unload
 * hooks.
 */
namespace ElleVo.IO.IxBlueIns.Models
{
    using System.Xml.Linq;

    public abstract class OutputDataProvider
    {
        public abstract XElement ToXElement(XName name);
            
        public abstract void FromXElement(XElement element);

        public abstract void OnLoaded();

        public abstract void Unload();
    }
}
