/*
 * Holds a device status snapshot of flags and battery details stamped with a UTC time, and
 * converts it to and from XML. Create returns null for a null element or when the XML constructor
 * throws on a missing or malformed child. ToXElement writes the children that constructor reads.
 */
namespace ElleVo.Acoustics.Models
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;

    using ElleVo.Common.Extensions;

    public class VolatileStatus
    {
        public static VolatileStatus Create(XElement element)
        {
            if (element == null)
                return null;

            try
            {
                // The explicit DateTime and bool casts throw when their child element is missing,
                // and the catch turns that into null.
                return new VolatileStatus(element);
            }
            catch
            {
                return null;
            }
        }

        public VolatileStatus(DateTime utcTimeStamp)
        {
            UtcTimeStamp = utcTimeStamp;
            BatteryDetails = new List<BatteryDetails>();            
        }

        private VolatileStatus(XElement element)
        {
            UtcTimeStamp = (DateTime)element.Element("UtcTimeStamp");
            WakeUpTone = element.GetElementValue<WakeUpTone>("WakeUpTone");
            // The string cast gives null for a missing HprChannel instead of throwing.
            HprChannel = (string)element.Element("HprChannel");
            ExternalPower = (bool)element.Element("ExternalPower");
            Tilt = (bool)element.Element("Tilt");
            Override = (bool)element.Element("Override");
            Casius = (bool)element.Element("Casius");

            BatteryDetails = new List<BatteryDetails>();
            foreach (XElement e in element.Elements("BatteryDetails"))
            {
                // The type name is qualified with Models because the BatteryDetails property hides
                // it inside this class.
                BatteryDetails.Add(Models.BatteryDetails.Create(e));                
            }
        }

        public XElement ToXElement(XName name)
        {
            // LINQ to XML writes the DateTime and bool values in XML Schema form, which the casts
            // in the XML constructor read back. A null HprChannel becomes an empty element and
            // reads back as an empty string.
            XElement element = new XElement(name, 
                new XElement("UtcTimeStamp", UtcTimeStamp),
                new XElement("WakeUpTone", WakeUpTone),                
                new XElement("HprChannel", HprChannel),
                new XElement("ExternalPower", ExternalPower),
                new XElement("Tilt", Tilt),
                new XElement("Override", Override),
                new XElement("Casius", Casius));

            foreach(BatteryDetails d in BatteryDetails)
            {
                element.Add(d.ToXElement("BatteryDetails"));
            }

            return element;
        }

        public DateTime UtcTimeStamp { get; private set; }
                
        public WakeUpTone WakeUpTone { get; set; }

        public string HprChannel { get; set; }

        public bool ExternalPower { get; set; }

        public bool Tilt { get; set; }
        
        public bool Override { get; set; }

        public bool Casius { get; set; }        

        public IList<BatteryDetails> BatteryDetails { get; set; }
    }
}
