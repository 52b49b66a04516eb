/*
 * Holds four on/off switches for optional sonar data streams: TruePix, acoustic image, water
 * column and snippets. It writes them to XML, reads them back, copies them through the copy
 * constructor and compares them by value, which lets the device skip a reload when nothing
 * changed.
 */
using System;
using System.Xml.Linq;


namespace ElleVo.IO.R2Sonic.Models
{
    internal class Config : IEquatable<Config>
    {
        public Config()
        {
            TruePixEnabled = false;
            AcousticImageEnabled = false;
            WaterColumnEnabled = false;
            SnippetsEnabled = false;
        }
        public Config(Config other)
        {
            TruePixEnabled = other.TruePixEnabled;
            AcousticImageEnabled = other.AcousticImageEnabled;
            WaterColumnEnabled = other.WaterColumnEnabled;
            SnippetsEnabled = other.SnippetsEnabled;
        }

        /// <summary>
        /// Writes each flag as a child element named after its property, with the bool written as
        /// lowercase true or false.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("TruePixEnabled", TruePixEnabled),
                new XElement("AcousticImageEnabled", AcousticImageEnabled),
                new XElement("WaterColumnEnabled", WaterColumnEnabled),
                new XElement("SnippetsEnabled", SnippetsEnabled)
                );
        }

        /// <summary>
        /// A missing child keeps its current value, so partial XML such as a Config element holding
        /// only TruePixEnabled set to true changes just that flag; text that is not a valid boolean
        /// throws FormatException.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null) return;
            TruePixEnabled = (bool?) element.Element("TruePixEnabled") ?? TruePixEnabled;
            AcousticImageEnabled = (bool?)element.Element("AcousticImageEnabled") ?? AcousticImageEnabled;
            WaterColumnEnabled = (bool?)element.Element("WaterColumnEnabled") ?? WaterColumnEnabled;
            SnippetsEnabled = (bool?)element.Element("SnippetsEnabled") ?? SnippetsEnabled;
        }

        public bool TruePixEnabled { get; set; }
        public bool AcousticImageEnabled { get; set; }
        public bool WaterColumnEnabled { get; set; }
        public bool SnippetsEnabled { get; set; }

        public bool Equals(Config other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return TruePixEnabled == other.TruePixEnabled 
                   && AcousticImageEnabled == other.AcousticImageEnabled 
                   && WaterColumnEnabled == other.WaterColumnEnabled
                   && SnippetsEnabled == other.SnippetsEnabled;
        }
    }
}
