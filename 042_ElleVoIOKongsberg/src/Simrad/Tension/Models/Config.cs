using System;
using System.Xml.Linq;

namespace ElleVo.IO.Kongsberg.Simrad.Tension.Models
{
    /// <summary>
    /// The force data sources whose tensions are sent, and the age after which a tension is sent
    /// as not valid.
    /// </summary>
    internal class Config
    {
        public Config()
        {
            MaxAge = TimeSpan.FromSeconds(5);
        }

        public Config(Config other)
        {
            CDE1DataSource = other.CDE1DataSource;
            CDE2DataSource = other.CDE2DataSource;
            LCEDataSource = other.LCEDataSource;
            TowTensionDataSource = other.TowTensionDataSource;
            MaxAge = other.MaxAge;
        }

        public Guid CDE1DataSource { get; set; }

        public Guid CDE2DataSource { get; set; }

        public Guid LCEDataSource { get; set; }

        public Guid TowTensionDataSource { get; set; }

        public TimeSpan MaxAge { get; set; }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("CDE1DataSource", CDE1DataSource),
                new XElement("CDE2DataSource", CDE2DataSource),
                new XElement("LCEDataSource", LCEDataSource),
                new XElement("TowTensionDataSource", TowTensionDataSource),
                new XElement("MaxAge", MaxAge));
        }

        public void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }

            CDE1DataSource = (Guid?)element.Element("CDE1DataSource") ?? CDE1DataSource;
            CDE2DataSource = (Guid?)element.Element("CDE2DataSource") ?? CDE2DataSource;
            LCEDataSource = (Guid?)element.Element("LCEDataSource") ?? LCEDataSource;
            TowTensionDataSource = (Guid?)element.Element("TowTensionDataSource") ?? TowTensionDataSource;
            MaxAge = (TimeSpan?)element.Element("MaxAge") ?? MaxAge;
        }
    }
}
