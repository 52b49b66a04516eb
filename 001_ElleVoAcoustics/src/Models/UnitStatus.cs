/*
 * A timestamped record of a unit's serial number, depth rating, style, material and transducer
 * type, with XML round-tripping. Create returns null instead of throwing when the element is null
 * or cannot be parsed.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.Acoustics.Models
{
    public class UnitStatus
    {
        public static UnitStatus Create(XElement element)
        {
            if(element == null)
            {
                return null;
            }

            // Any exception in parsing becomes null. A missing or malformed UtcTimeStamp is one
            // example, because the explicit DateTime conversion throws on it.
            try
            {
                return new UnitStatus(element);
            }
            catch
            {
                return null;
            }            
        }

        public UnitStatus(DateTime utcTimeStamp)
        {
            UtcTimeStamp = utcTimeStamp;
        }

        private UnitStatus(XElement element)
        {
            UtcTimeStamp = (DateTime)element.Element("UtcTimeStamp");
            // Missing string elements give null properties.
            SerialNumber = (string)element.Element("SerialNumber");
            DepthRating = (string)element.Element("DepthRating");
            Style = (string)element.Element("Style");
            Material = (string)element.Element("Material");
            TransducerType = (string)element.Element("TransducerType");
        }

        /// <summary>
        /// Null strings are written as empty elements and read back as "", not null.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("UtcTimeStamp", UtcTimeStamp),
                new XElement("SerialNumber", SerialNumber),
                new XElement("DepthRating", DepthRating),
                new XElement("Style", Style),
                new XElement("Material", Material),
                new XElement("TransducerType", TransducerType));
        }
        
        /// <summary>
        /// This can only be set through a constructor.
        /// </summary>
        public DateTime UtcTimeStamp { get; private set; }

        public string SerialNumber { get; set; }

        public string DepthRating { get; set; }

        public string Style { get; set; }

        public string Material { get; set; }

        public string TransducerType { get; set; }
    }
}
