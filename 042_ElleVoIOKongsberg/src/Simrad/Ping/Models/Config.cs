using System.Xml.Linq;

namespace ElleVo.IO.Kongsberg.Simrad.Ping.Models
{
    /// <summary>
    /// How many transducers (D1 to Dn) the device receives, and which one feeds the selected depth.
    /// </summary>
    internal class Config
    {
        public Config()
        {
            TransducerCount = 1;
            SelectedTransducerIndex = 1;
        }

        public Config(Config other)
        {
            TransducerCount = other.TransducerCount;
            SelectedTransducerIndex = other.SelectedTransducerIndex;
        }

        public int TransducerCount { get; set; }

        public int SelectedTransducerIndex { get; set; }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("TransducerCount", TransducerCount),
                new XElement("SelectedTransducerIndex", SelectedTransducerIndex));
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            TransducerCount = (int?)element.Element("TransducerCount") ?? TransducerCount;
            SelectedTransducerIndex = (int?)element.Element("SelectedTransducerIndex") ?? SelectedTransducerIndex;
        }
    }
}
